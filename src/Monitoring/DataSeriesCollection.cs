/*
 * Holds monitoring data series in one list and offers lookups, time alignment, merging of
 * per-workload series into running totals, and a semicolon-delimited text round trip. Synchronize
 * rewrites each point's X from its timestamp. CreateCollection reads X to chain workloads one
 * after another, so series whose X comes from timestamps need Synchronize first. Lookups filter on
 * each series' test, preset, workload, type and device index. ExportToCsv writes two rows per
 * series, and ImportFromCsv reads that layout back, pairing each Y row with the X row just before
 * it.
 */
using System.Collections.Generic;

namespace UICore.Code.Monitoring
{
    public class DataSeriesCollection
    {
        /// <summary>
        /// Separator written after every field on export, so each exported row ends with the
        /// delimiter and splits into a final empty field on import.
        /// </summary>
        private const string CSV_DELIMETER_CHAR = ";";

        /// <summary>
        /// Backing store. GetAll returns this same list rather than a copy, so CreateCollection
        /// searches and extends it in place.
        /// </summary>
        private List <DataSeries> DataSeriesList;

        // list of workload prefixes as strings, so they can be changed, if needed
        private string[] workloads = new string[] {
            Id.L9GT1, Id.L9GT2, Id.L9PT,
            Id.L10GT1, Id.L10GT2, Id.L10PT,
            Id.L11GT1P, Id.L11GT2P, Id.L11CTP, Id.L11PTP,
            Id.L11GT1X, Id.L11GT2X, Id.L11CTX, Id.L11PTX
        };

        public DataSeriesCollection()
        {
            DataSeriesList = new List <DataSeries> ();
        }

        public void Add( DataSeries series )
        {
            DataSeriesList.Add( series );
        }

        public void Add( List <DataSeries> series )
        {
            DataSeriesList.AddRange( series );
        }

        public int Count()
        {
            return DataSeriesList.Count;
        }

        public void RemoveAll()
        {
            DataSeriesList.RemoveRange( 0, DataSeriesList.Count );
        }

        /// <summary>
        /// Returns null instead of throwing when index is at or past the end.
        /// </summary>
        public DataSeries Get( int index )
        {
            if ( index < DataSeriesList.Count )
            {
                return DataSeriesList[index];
            }
            return null;
        }

        /// <summary>
        /// Builds a new collection that shares the same series objects, filtered on test and preset
        /// only.
        /// </summary>
        public DataSeriesCollection Get (string test, string preset)
        {
            var result = new DataSeriesCollection();
            foreach (var series in DataSeriesList.FindAll(item => item.Test == test && item.Preset == preset))
            {
                result.Add(series);
            }
            return result;
        }

        /// <summary>
        /// Returns the first series matching all five keys, or null when none does.
        /// </summary>
        public DataSeries Get(string test, string preset, string workload, string dataType, int deviceIndex)
        {
            List <DataSeries> foundSeries = DataSeriesList.FindAll( item => item.Test == test && item.Preset == preset && item.Workload == workload && item.Type == dataType && item.DeviceIndex == deviceIndex);
            if ( foundSeries.Count > 0 )
                return foundSeries[0];
            else
                return null;
        }

        /// <summary>
        /// Merges matching per-workload series into one total per test, preset, type and device,
        /// with workload set to Id.All. Workloads are chained in the order of the filtered list,
        /// and each later one is shifted right by the last X already in its total. Example: if the
        /// first workload's points run from X 0 to 60, the next one's X 0 to 50 become 60 to 110,
        /// with a marker at 60. The shift is applied to a clone of each source series.
        /// </summary>
        public DataSeriesCollection CreateCollection (string test, string preset, string[] workloads, string[] dataTypes)
        {
            DataSeriesCollection result = new DataSeriesCollection();

            // The workloads and dataTypes matched here are the parameters, not the class field of
            // the same name.
            List <DataSeries> tempSeries =  DataSeriesList.FindAll( item => item.Preset == preset && item.Test == test &&
                                                                      System.Linq.Enumerable.Contains(dataTypes, item.Type) &&
                                                                      System.Linq.Enumerable.Contains(workloads, item.Workload));
            foreach (var series in tempSeries.ToArray())
            {
                // Looks for a total already built in this call for the same keys. It is created
                // and added the first time each combination appears.
                DataSeries oldTotal = result.GetAll().Find(item => item.Preset == series.Preset && item.Test == series.Test && item.Type == series.Type && item.Workload == Id.All && item.DeviceIndex == series.DeviceIndex);
                if ( oldTotal == null )
                {
                    oldTotal = new DataSeries(series.Test, series.Preset, Id.All, series.Type, series.DeviceIndex);
                    result.Add(oldTotal);
                }

                DataSeries marked = series.Clone();
                DataMarker marker = null;

                // When the total already has points, both the marker and the shift use the X of
                // its last point.
                if (oldTotal.Count() > 0)
                {
                    double totalTime = oldTotal.Get(oldTotal.Count() - 1).X;
                    marker = new DataMarker(series.Workload, totalTime);
                    foreach (var dataPoint in marked.GetAll())
                    {
                        dataPoint.X += totalTime;
                    }
                }
                else
                    marker = new DataMarker(series.Workload, marked.Count() > 0 ? marked.Get(0).X : 0);

                if (marker != null)
                    oldTotal.AddMarker(marker);

                // Game 3 bug: first 3 seconds of FPS are incorrect, so don't show them. Note: for total only set
                if (marked.Count() > 0 && series.Workload == Id.L10PT)
                    if (series.Type == DataType.FPS)
                    {
                        // Runs after the shift, so the three-second cutoff is measured from the
                        // shifted first point.
                        double seriesStart = marked.Get(0).X;
                        marked.GetAll().RemoveAll(item => item.X < seriesStart + 3);
                    }
                // Placed at the workload's start, where its marker is.
                marked.GetAll().Insert(0, new DataPoint() { X = marker.X }); // artificial zero
                oldTotal.Add(marked);
            }
            return result;
        }

        public List <DataSeries> GetAll ()
        {
            return DataSeriesList;
        }

        /// <summary>
        /// Converts timestamps to seconds from the start of each workload. The first series of a
        /// workload with at least three points sets that workload's start, end and length. Every
        /// series of the same workload is then rescaled against those values. Series of workloads
        /// that have no such series keep their X values.
        /// </summary>
        public void Synchronize()
        {
            var workloadSyncInfo = new Dictionary <string, SeriesSynchronization >();
            foreach (DataSeries series in DataSeriesList)
            {
                // Later series of a workload that already has an entry are skipped here and are
                // not sorted.
                if (series.Count() >= 3 && !workloadSyncInfo.ContainsKey(series.Workload))
                {
                    var sync = new SeriesSynchronization();
                    series.Sort();

                    sync.SeriesStart = series.Get(0).TimeStamp;
                    sync.SeriesEnd = series.Get(series.Count() - 1).TimeStamp;
                    System.TimeSpan testDuration = (System.TimeSpan)(sync.SeriesEnd - sync.SeriesStart);
                    double totalSeconds = 0;
                    // Length truncated to whole milliseconds, built as whole seconds plus a
                    // three-digit millisecond part and parsed with invariant culture. Example: a
                    // span of 62.3456 s gives "62.345", so 62.345.
                    string timeInSecondsString = (long)testDuration.TotalSeconds + "." + testDuration.Milliseconds.ToString("000");
                    totalSeconds = double.Parse(timeInSecondsString, System.Globalization.CultureInfo.InvariantCulture);
                    sync.TimeSpanSeconds = totalSeconds;

                    // for each workload/test:
                    // - calculate X difference between earliest and latest datapoint = length of series in seconds
                    workloadSyncInfo[series.Workload] = sync;
                }
            }

            foreach (DataSeries series in DataSeriesList)
            {
                // for each series:
                if (workloadSyncInfo.ContainsKey(series.Workload))
                {
                    var sync = workloadSyncInfo[series.Workload];
                    // for each datapoint: 
                    // - calculate difference with first datapoint
                    // - calculate ratio of that difference to total length of series (0.0 - 1.0)
                    // - multiply ratio with length of series to relocate the datapoint
                    foreach (var dataPoint in System.Linq.Enumerable.ToList (series.GetAll()))
                    {
                        double currentDataTicks = (dataPoint.TimeStamp - (System.DateTime)sync.SeriesStart).Ticks; // separated to support old .net versions
                        double totalDataTicks = ((System.DateTime)sync.SeriesEnd - (System.DateTime)sync.SeriesStart).Ticks; // separated to support old .net versions
                        // Example: with a 60 s span, a point a quarter of the way from start to
                        // end in ticks gets X = 15.
                        double newX = currentDataTicks / totalDataTicks * sync.TimeSpanSeconds;
                        // Drops points within half a second of either end. It also drops points of
                        // other series of this workload that lie before its start or after its
                        // end, since their X is then negative or beyond the span.
                        if ( newX > sync.TimeSpanSeconds - 0.5 || newX < 0.5 )
                            series.Remove(dataPoint);
                        else
                            dataPoint.X = newX;
                    }
                }
            }
        }

        /// <summary>
        /// Writes two lines per series: the header fields, X and the X values, then the same
        /// header, Y and the Y values. Every field ends with the delimiter and every line ends with
        /// CR LF. Numbers use invariant culture so ImportFromCsv can parse them back. Example row:
        /// t;p;w;fps;0;X;1.5;2.5;
        /// </summary>
        public string ExportToCsv ()
        {
            string data = "";
            foreach (var series in DataSeriesList)
            {
                data += GetHeaderData(series);
                data += "X" + CSV_DELIMETER_CHAR;
                foreach (var point in series.GetAll())
                {
                    data += point.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + CSV_DELIMETER_CHAR;
                }
                data += "\r\n";

                data += GetHeaderData(series);
                data += "Y" + CSV_DELIMETER_CHAR;
                foreach (var point in series.GetAll())
                {
                    data += point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + CSV_DELIMETER_CHAR;
                }
                data += "\r\n";
            }
            return data;
        }

        /// <summary>
        /// Reads the ExportToCsv layout. A row with at least six fields starts a new series when
        /// field 5 is X. Any other tag is read as Y values for the most recently added series,
        /// matched by position. Any exception, such as a Y row before any X row or an unparsable
        /// number, is written to the console and leaves the collection empty.
        /// </summary>
        public static DataSeriesCollection ImportFromCsv(string data)
        {
            var result = new DataSeriesCollection();
            try
            {
                // Splitting on LF and then trimming CR accepts both LF and CR LF line ends.
                string[] lines = data.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i] = lines[i].Trim().TrimEnd('\r');
                    string[] values = lines[i].Split(CSV_DELIMETER_CHAR.ToCharArray()[0]);
                    if (values.Length >= 6)
                    {
                        bool isX = (values[5] == "X");
                        DataSeries series = null;
                        if (isX)
                            series = new DataSeries( values[0], values[1], values[2], values[3], System.Convert.ToInt32(values[4]));
                        for (int n = 6; n < values.Length; n++)
                        {
                            // Skips the last field, which is the empty one after the trailing
                            // delimiter. Example: t;p;w;fps;0;X;1.5;2.5; splits into nine fields,
                            // and values are read from indexes 6 and 7.
                            if (n < values.Length - 1)
                            {
                                if (isX)
                                {
                                    var point = new DataPoint();
                                    point.X = double.Parse(values[n], System.Globalization.CultureInfo.InvariantCulture);
                                    series.Add(point);
                                }
                                else
                                {
                                    double y = double.Parse(values[n], System.Globalization.CultureInfo.InvariantCulture);
                                    // Relies on the preceding X row having a point at the same
                                    // position.
                                    result.Get(result.Count() - 1).Get(n - 6).Y = y;
                                }
                            }
                        }
                        if (isX)
                        {
                            result.Add(series);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                System.Console.Write(exception.Message);
                result.RemoveAll();
            }
            return result;
        }

        /// <summary>
        /// Header fields in the order ImportFromCsv reads them back from indexes 0 to 4: test,
        /// preset, workload, type, device index.
        /// </summary>
        private string GetHeaderData (DataSeries series)
        {
            string data = "";
            data += series.Test + CSV_DELIMETER_CHAR;
            data += series.Preset + CSV_DELIMETER_CHAR;
            data += series.Workload + CSV_DELIMETER_CHAR;
            data += series.Type + CSV_DELIMETER_CHAR;
            data += series.DeviceIndex + CSV_DELIMETER_CHAR;
            return data;
        }

        //! Data holder for calculated per workload synchronization information
        private class SeriesSynchronization
        {
            public double TimeSpanSeconds = 0.0;
            /// <summary>
            /// Null until Synchronize fills them. The rescaling loop casts them back to DateTime.
            /// </summary>
            public System.DateTime? SeriesStart = null;
            public System.DateTime? SeriesEnd = null;
        };
    }
}
