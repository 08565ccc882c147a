/*
 * Keeps the user's share history: ShareEvent records read from ShareHistory.xml in the given
 * directory, cut to the last 90 days, sorted for display and written back when SaveShareHistory is
 * called. Both load and save swallow exceptions, so the list comes up empty or the save is
 * skipped. Sorting swaps ShareEvents for a new sorted collection. Selecting the current sort
 * column again reverses the direction, while selecting another column starts it descending.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using WPFCommonControls.ExtensionMethods;
using WPFCommonViewModel.Command;
using WPFCommonViewModel.ViewModel;

namespace SnagitCommonDotNet.ShareHistory
{
    public class ShareHistoryVm : ViewModelBase
    {
        private readonly string _shareHistoryXml;
        private ObservableCollection<ShareEvent> _shareEvents;
        private SortingType _currentSortingType;
        private bool _sortAscending;

        public ShareHistoryVm(string xmlDir)
        {
            _shareHistoryXml = Path.Combine(xmlDir, "ShareHistory.xml");
            _currentSortingType = SortingType.Date;
            // The initial order is newest first by date, the same descending default that a column
            // change resets to.
            _sortAscending = false;

            LoadShareHistory();
            SortShareHistory();
        }

        public void LoadShareHistory()
        {
            if (File.Exists(_shareHistoryXml))
            {
                var serializer = new DataContractSerializer(typeof(ObservableCollection<ShareEvent>));

                // Read file
                try
                {
                    using (Stream stream = File.Open(_shareHistoryXml, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // If reading throws, ShareEvents keeps its previous value. If the cast
                        // yields null, ShareEvents becomes null and is replaced by an empty
                        // collection below.
                        ShareEvents = serializer.ReadObject(stream) as ObservableCollection<ShareEvent>;
                    }
                }
                catch (Exception)
                {
                }
            }

            if (ShareEvents != null)
            {
                // Filter out events that are too old
                var now = DateTime.Now;
                var ageThreshold = TimeSpan.FromDays(90);
                // Example: an event from 100 days ago is dropped and one from 89 days ago is kept.
                // The result stays in file order, and the constructor sorts it afterwards.
                ShareEvents = ShareEvents.Where(x => now - x.EventTime < ageThreshold).ToObservableCollection();
            }
            else
            {
                ShareEvents = new ObservableCollection<ShareEvent>();
            }
        }

        public void SaveShareHistory()
        {
            try
            {
                var settings = new XmlWriterSettings
                {
                    Indent = true,
                    NewLineHandling = NewLineHandling.Entitize,
                    CloseOutput = true
                };

                Stream xmlFile = null; 
                try 
                {
                    using (new Utilities.FileUnhiderRehider(_shareHistoryXml))
                    {
                        // FileMode.Create truncates any existing file, so each save rewrites the
                        // whole collection.
                        xmlFile = File.Open(_shareHistoryXml, FileMode.Create, FileAccess.Write);
                        var serializer = new DataContractSerializer(typeof(ObservableCollection<ShareEvent>));
                        using (var writer = XmlWriter.Create(xmlFile, settings))
                        {
                            // With CloseOutput true, the writer now owns the stream. Clearing the
                            // local stops the finally block from disposing it a second time, while
                            // a failure before this line still disposes it there.
                            xmlFile = null; // XmlWriter will close it now
                            serializer.WriteObject(writer, ShareEvents);
                        }
                    }
                }
                finally 
                {
                    if (xmlFile != null)
                    {
                        xmlFile.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                // Probably a permissions issue; Really, if we can't write to our profile directory
                // what are we going to do?  Just try back later.
                return;
            }
        }

        public void SortShareHistory()
        {
            switch (CurrentSortingType)
            {
                case SortingType.Date:
                    // Every branch builds a new collection, so ShareEvents refers to a new object
                    // after each sort. LINQ ordering is stable, so ties keep their previous
                    // relative order.
                    ShareEvents = SortAscending ? ShareEvents.OrderBy(x => x.EventTime).ToObservableCollection() : ShareEvents.OrderByDescending(x => x.EventTime).ToObservableCollection();
                    break;
                case SortingType.Name:
                    ShareEvents = SortAscending ? ShareEvents.OrderBy(x => x.DocumentTitle).ToObservableCollection() : ShareEvents.OrderByDescending(x => x.DocumentTitle).ToObservableCollection();
                    break;
                case SortingType.Destination:
                    ShareEvents = SortAscending ? ShareEvents.OrderBy(x => x.DestinationName).ToObservableCollection() : ShareEvents.OrderByDescending(x => x.DestinationName).ToObservableCollection();
                    break;
                default:
                    break;
            }
        }

        public ObservableCollection<ShareEvent> ShareEvents
        {
            get { return _shareEvents; }
            set { SetProperty(ref _shareEvents, value); }
        }

        public SortingType CurrentSortingType
        {
            get { return _currentSortingType; }
            set
            {
                // Example: with Date descending, setting Date gives Date ascending, and then
                // setting Name gives Name descending. Both paths re-sort.
                if (_currentSortingType == value)
                {
                    SortAscending = !SortAscending;
                }
                else 
                {
                    _currentSortingType = value;
                    SortAscending = false;
                    // The event is raised by hand because the field is assigned directly rather
                    // than through SetProperty.
                    OnPropertyChanged("CurrentSortingType");
                }
                SortShareHistory();
            }
        }

        public bool SortAscending
        {
            get { return _sortAscending; }
            set { SetProperty(ref _sortAscending, value); }
        }

        private RelayCommand<string> _copyLinkCommand;
        public RelayCommand<string> CopyLinkCommand
        {
            get { return _copyLinkCommand ?? (_copyLinkCommand = new RelayCommand<string>(OnCopyLink, unused => true)); }
        }
        private void OnCopyLink(string link)
        {
            System.Windows.Clipboard.SetText(link);
        }

        private RelayCommand<ShareEvent> _removeShareEventCommand;
        public RelayCommand<ShareEvent> RemoveShareEventCommand
        {
            get { return _removeShareEventCommand ?? (_removeShareEventCommand = new RelayCommand<ShareEvent>(OnRemoveShareEvent, unused => true)); }
        }
        private void OnRemoveShareEvent(ShareEvent shareEvent)
        {
            // Removes the event from the in-memory list only. The file changes on the next
            // SaveShareHistory call.
            ShareEvents.Remove(shareEvent);
        }
    }
}
