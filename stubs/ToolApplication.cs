// Stand-in for the torneTec EIF host program's tool library: the application's memory map.
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;

namespace torneTec.EIF.Tools.Application
{
    public class ToolApplication
    {
        readonly IDataAccessor<ulong> datAddress;
        readonly IDataAccessor<ulong> datLength;
        readonly List<dynamic> segments;

        /// <summary>
        /// segments holds the free segments, then the occupied ones, each with Address and Length.
        /// </summary>
        public ToolApplication(Access access, List<dynamic> segments)
        {
            datAddress = access.DataAspect.GetDataAccessor<ulong>("Address");
            datLength = access.DataAspect.GetDataAccessor<ulong>("Length");
            this.segments = segments;
        }

        /// <summary>
        /// The ranges of the free segments that no occupied segment covers, as start and size in
        /// ascending order of start.
        /// </summary>
        public Dictionary<ulong, ulong> GetFreeSpaces()
        {
            IEnumerable<IObjectBase> free = segments[0];
            List<IObjectBase> occupied = Enumerable.ToList<IObjectBase>(segments[1]);
            var pieces = new List<KeyValuePair<ulong, ulong>>();
            foreach (IObjectBase segment in free)
            {
                ulong start = datAddress.GetValue(segment);
                var parts = new List<KeyValuePair<ulong, ulong>> { new KeyValuePair<ulong, ulong>(start, start + datLength.GetValue(segment)) };
                foreach (IObjectBase used in occupied)
                {
                    ulong usedStart = datAddress.GetValue(used);
                    ulong usedEnd = usedStart + datLength.GetValue(used);
                    parts = parts.SelectMany(p => Cut(p, usedStart, usedEnd)).ToList();
                }
                pieces.AddRange(parts);
            }
            return pieces.OrderBy(p => p.Key).ToDictionary(p => p.Key, p => p.Value - p.Key);
        }

        static IEnumerable<KeyValuePair<ulong, ulong>> Cut(KeyValuePair<ulong, ulong> part, ulong usedStart, ulong usedEnd)
        {
            if (usedEnd <= part.Key || usedStart >= part.Value)
            {
                yield return part;
                yield break;
            }
            if (usedStart > part.Key)
            {
                yield return new KeyValuePair<ulong, ulong>(part.Key, usedStart);
            }
            if (usedEnd < part.Value)
            {
                yield return new KeyValuePair<ulong, ulong>(usedEnd, part.Value);
            }
        }
    }
}
