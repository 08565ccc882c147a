using System;
using System.Runtime.Serialization;

namespace SnagitCommonDotNet.ShareHistory
{
    /// <summary>One share: what was shared, where, when, and the link it got.</summary>
    [DataContract]
    public class ShareEvent
    {
        [DataMember]
        public DateTime EventTime { get; set; }

        [DataMember]
        public string DocumentTitle { get; set; }

        [DataMember]
        public string DestinationName { get; set; }

        [DataMember]
        public string Link { get; set; }
    }

    public enum SortingType
    {
        Date,
        Name,
        Destination
    }
}
