/*
 * Loads tag icon images from PNG files under the library metadata directory and keeps them in
 * memory, keyed by tag prefix and name. CacheTagsAsync walks tree items on a thread-pool thread
 * and loads an icon for each tag item whose file exists. GetIconForTag then returns the cached
 * image, or null. Missing files and load failures leave no entry, so such tags simply have no
 * icon.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Library.UI;

namespace Library.WindowsSearch
{
    // icons for tags are stored as png files in the library metadata directory
    // this loads them and keeps them in memory for display in our tag filter tree
    public class TagIconCache : ITagIconCache
    {
        public TagIconCache(ILibraryStore libraryStore)
        {
            _libraryStore = libraryStore;
        }

        private string GetTagPath(TagPrefix prefix, string tag)
        {
            // The path is <metadata dir>\<prefix folder>\<tag>.png, so tags with different
            // prefixes can share a name without clashing.
            return Path.Combine(_libraryStore.LibraryMetadataDirectory, prefix.Prefix, tag + ".png");
        }

        public async Task CacheTagsAsync(ObservableCollection<UI.CategoryItemViewModel> items, CancellationToken cancellationToken)
        {
            if (items != null)
            {
                await Task.Run(() => CacheTags(items, cancellationToken));
            }
        }

        private void CacheTags(ObservableCollection<UI.CategoryItemViewModel> items, CancellationToken cancellationToken)
        {
            foreach (var item in items)
            {
                // Cancellation is checked between items, so a request ends the walk with an
                // OperationCanceledException from the awaited task; images already cached stay.
                cancellationToken.ThrowIfCancellationRequested();
                if (item is TagItemViewModel tag)
                {
                    CacheTag(tag.Prefix, tag.Name);
                }
            }
        }

        private void CacheTag(TagPrefix prefix, string tag)
        {
            try
            {
                // The cache key uses the raw tag, while the file name has invalid file-name
                // characters removed. Tag "a/b" is read from ab.png but stored under (prefix,
                // "a/b"), which is what GetIconForTag is called with.
                if (!_cache.ContainsKey((prefix, tag)))
                {
                    var filename = string.Concat(tag.Split(Path.GetInvalidFileNameChars()));
                    var path = GetTagPath(prefix, filename);
                    if (File.Exists(path))
                    {
                        var bmp = new BitmapImage();
                        bmp.BeginInit();
                        // OnLoad reads the whole file during EndInit so the file is not held open
                        // afterwards. Freeze lets the image built on this worker thread be used
                        // from the UI thread.
                        bmp.CacheOption = BitmapCacheOption.OnLoad;
                        bmp.UriSource = new System.Uri(path);
                        bmp.EndInit();
                        bmp.Freeze();
                        _cache[(prefix, tag)] = bmp;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public BitmapSource GetIconForTag(TagPrefix tagPrefix, string tag)
        {
            _cache.TryGetValue((tagPrefix, tag), out BitmapSource result);
            return result;
        }

        private readonly ILibraryStore _libraryStore;
        /// <summary>
        /// Entries are never removed, so an icon loaded once stays for the life of this object even
        /// if its file changes.
        /// </summary>
        Dictionary<(TagPrefix, string), BitmapSource> _cache = new Dictionary<(TagPrefix, string), BitmapSource>();
    }
}
