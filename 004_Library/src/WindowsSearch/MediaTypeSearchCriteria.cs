/*
 * Holds one or more file types and turns them into a parenthesized OR of extension equality tests.
 * LibraryQuery uses that text as index SQL and uses FileTypes as the extension filter for its disk
 * scan.
 */
namespace Library.WindowsSearch
{
    internal sealed class MediaTypeSearchCriteria : IMediaTypeSearchCriteria
    {
        public MediaTypeSearchCriteria(FileType[] fileType)
        {
            _fileTypes = fileType;
        }

        public MediaTypeSearchCriteria(FileType fileType)
        {
            _fileTypes = new FileType[] { fileType };
        }
        public FileType[] FileTypes => _fileTypes;

        public string GetWhereSql()
        {
            var result = "";
            // Two types give (SYSTEM.FILEEXTENSION = <a> OR SYSTEM.FILEEXTENSION = <b>), and an
            // empty array gives ().
            for (var i = 0; i < _fileTypes.Length; i++)
            {
                result += Properties.FileExtension + " = " + WindowsSearchSqlHelper.SqlString(_fileTypes[i].Extension);
                if (i != _fileTypes.Length - 1)
                    result += " OR ";
            }
            return "(" + result + ")";
        }

        private FileType[] _fileTypes;
    }
}
