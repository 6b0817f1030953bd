/*
 * Collects timestamped measurements for one test, preset, workload, type and device index, along
 * with markers placed at X positions. DataPoint orders by Y only, so MinValue and MaxValue use
 * LINQ Min and Max on the points themselves. Sort, by contrast, orders by TimeStamp. Clone copies
 * each point but leaves markers behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UICore.Code.Monitoring
{
    /// <summary>
    /// An immutable identifier at an X position. The properties can only be set through the
    /// constructor.
    /// </summary>
    public class DataMarker
    {
        public String ID { get; private set; }
        public double X { get; private set; }

        public DataMarker(String id, double x)
        {
            this.ID = id;
            this.X = x;
        }
    }

    /// <summary>
    /// Comparison looks at Y alone, so two points with equal Y compare as 0 whatever their X or
    /// TimeStamp.
    /// </summary>
    public class DataPoint : IComparable<DataPoint>, IComparable
    {
        public double X { get; set; }
        public double Y { get; set; }
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Both values are -1, the same number MinValue and MaxValue return for an empty series.
        /// TimeStamp keeps DateTime.MinValue.
        /// </summary>
        public DataPoint()
        {
            Y = -1;
            X = -1;
        }

        /// <summary>
        /// X is left at 0, not -1 as in the parameterless constructor.
        /// </summary>
        public DataPoint(double y, DateTime timeStamp)
        {
            this.Y = y;
            this.TimeStamp = timeStamp;
        }

        public DataPoint(DataPoint p)
        {
            this.X = p.X;
            this.Y = p.Y;
            // Building from Ticks gives a DateTime whose Kind is Unspecified, even when the source
            // was Utc or Local.
            TimeStamp = new DateTime(p.TimeStamp.Ticks);
        }

        public int CompareTo(DataPoint other)
        {
            return Y.CompareTo(other.Y);
        }

        public int CompareTo(object obj)
        {
            DataPoint dp;
            // A null or non-DataPoint argument throws ArgumentException instead of being ordered.
            if ((dp = obj as DataPoint) == null)
                throw new ArgumentException("Comparing with null datapoint!");

            return CompareTo(dp);
        }
    }

    public class DataSeries
    {
        public string Test { get; private set; }
        public string Preset { get; private set; }
        public string Workload { get; private set; }
        public int DeviceIndex { get; private set; }
        public string Type { get; private set; }

        private List<DataPoint> dataPoints;
        private List<DataMarker> dataMarkers;

        public double MinValue
        {
            get
            {
                // Returns -1 for an empty series. Otherwise Min uses CompareTo and picks the point
                // with the lowest Y; for Y values 3, 1 and 2 the result is 1.
                double min = -1;
                if (dataPoints.Count > 0)
                    min = dataPoints.Min().Y;
                return min;
            }
        }

        public double MaxValue
        {
            get
            {
                // Returns -1 for an empty series; otherwise it returns the highest Y, picked
                // through CompareTo.
                double max = -1;
                if (dataPoints.Count > 0)
                    max = dataPoints.Max().Y;
                return max;
            }
        }

        public DataSeries(string test, string preset, string workload, string type, int deviceIndex)
        {
            this.Test = test;
            this.Preset = preset;
            this.Type = type;
            this.Workload = workload;
            this.DeviceIndex = deviceIndex;

            this.dataPoints = new List<DataPoint>();
            this.dataMarkers = new List<DataMarker>();
        }

        public void Add(DataPoint point)
        {
            dataPoints.Add(point);
        }

        public void Remove(DataPoint point)
        {
            // DataPoint does not override Equals here, so Remove drops the first entry that is the
            // same instance. An equal-valued copy is not matched.
            dataPoints.Remove(point);
        }

        public void Add(DataSeries series)
        {
            // The same DataPoint objects are appended, so both series then share them and changes
            // to a point show up in both.
            dataPoints.AddRange(series.GetAll());
        }

        public void AddMarker(DataMarker marker)
        {
            this.dataMarkers.Add(marker);
        }

        public void AddMarkers(List<DataMarker> markers)
        {
            this.dataMarkers.AddRange(markers);
        }

        public List<DataMarker> GetMarkers()
        {
            // Returns the internal list itself, so changes a caller makes to it change this
            // series.
            return this.dataMarkers;
        }

        public DataPoint Get(int index)
        {
            // An index at or past Count returns null, but a negative index throws
            // ArgumentOutOfRangeException.
            if (index < dataPoints.Count)
                return dataPoints[index];
            return null;
        }

        public List<DataPoint> GetAll()
        {
            // The internal list, not a copy. Add(DataSeries) relies on this to read another
            // series' points.
            return dataPoints;
        }

        public int Count()
        {
            return dataPoints.Count;
        }

        public void Sort()
        {
            // Orders by TimeStamp, not by Y as CompareTo does. List.Sort is not stable, so points
            // with equal timestamps may change places.
            dataPoints.Sort((p1, p2) => { return p1.TimeStamp.CompareTo(p2.TimeStamp); });
        }

        public DataSeries Clone()
        {
            DataSeries clone = new DataSeries(Test, Preset, Workload, Type, DeviceIndex);
            // Each point is copied through the copy constructor, so changing the clone's points
            // leaves this series alone. Markers are not copied.
            dataPoints.ForEach(item => clone.Add(new DataPoint(item)));
            return clone;
        }
    }
}
