// Stand-in for the host's analytics SDK (Trackerbird), which can't be had here: it records the
// events it is given, in order, as "Group/Event" or "Group/Event: text".
using System.Collections.Generic;
using SnagitCommonDotNet.Trackerbird;

namespace Trackerbird
{
    public class RecordingTrackerbirdController : ITrackerbirdController
    {
        public List<string> Events { get; } = new List<string>();

        public void TrackEventUnderGroup(TrackerGroup group, TrackerEvent trackerEvent) => Events.Add($"{group}/{trackerEvent}");

        public void TrackEventUnderGroupText(TrackerGroup group, TrackerEvent trackerEvent, string text) => Events.Add($"{group}/{trackerEvent}: {text}");
    }
}
