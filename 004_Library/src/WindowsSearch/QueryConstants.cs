/*
 * Names used when writing Windows Search SQL. QueryConstants holds the catalog name, a directory
 * keyword and the column name under which GROUP ON results expose their nested rows. Properties
 * holds the index property names used in SELECT lists, WHERE tests and GetOrdinal lookups.
 */
namespace Library.WindowsSearch
{
    public sealed class QueryConstants
    {
        #region Properties

        //Attributes
        public const string HierachicalRows = "Chapter";
        public const string SystemIndex = "SYSTEMINDEX";
        public const string Directory = "DIRECTORY";

        #endregion Properties
    }

    /// <summary>
    /// Readers look columns up by these exact strings, so each value must be the same text that the
    /// SELECT built from it returns.
    /// </summary>
    public sealed class Properties
    {
        //Properties
        public const string Keywords = "SYSTEM.KEYWORDS";
        public const string ItemPathDisplay = "SYSTEM.ITEMPATHDISPLAY";
        public const string ItemUrl = "SYSTEM.ITEMURL";
        public const string FileExtension = "SYSTEM.FILEEXTENSION";
        public const string DateCreated = "SYSTEM.DATECREATED";
        public const string DateModified = "SYSTEM.DATEMODIFIED";
        public const string DateEncoded = "SYSTEM.MEDIA.DATEENCODED";
        public const string FileName = "SYSTEM.FILENAME";
        public const string Size = "SYSTEM.SIZE";
        public const string VideoFrameWidth = "SYSTEM.VIDEO.FRAMEWIDTH";
        public const string VideoFrameHeight = "SYSTEM.VIDEO.FRAMEHEIGHT";
        public const string VideoDuration = "SYSTEM.MEDIA.DURATION";
    }
}
