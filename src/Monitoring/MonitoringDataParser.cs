/*
 * Turns raw monitoring XML into DataSeries objects. System-info snapshots are assigned to a
 * workload by timestamp, using the windows from ExtractWorkloadTimes. Their per-core, CPU and GPU
 * readings are grouped into one series per workload, data type and device index. FPS samples come
 * as a separate document per workload and become a single FPS series. Test and preset for each new
 * series are derived from the workload name.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UiCore.Code.Monitoring;

namespace UICore.Code.Monitoring
{
    public class MonitoringDataParser
    {
        private MonitoringDataParser()
        {
        }

        /// <summary>
        /// Returns an empty collection when the document has no Monitoring_Info element. Snapshots
        /// without a Time, or whose time falls outside every workload window, are skipped. An
        /// exception inside a snapshot stops that snapshot only, and points already added from it
        /// are kept.
        /// </summary>
        public static DataSeriesCollection ParseSystemInfoMonitoringData(List<WorkloadTime> workloadTimes, XmlDocument systemInfoDoc)
        {
            DataSeriesCollection dataSeriesList = new DataSeriesCollection();
            if (systemInfoDoc.GetElementsByTagName("Monitoring_Info").Count > 0)
            {
                XmlNodeList snapshotNodes = systemInfoDoc["System_Info"]["CPUID_Info"]["Monitoring_Info"].GetElementsByTagName("Snapshot");
                Dictionary<String, DataSeries> dataSeriesMap = new Dictionary<String, DataSeries>();

                foreach (XmlNode snapshot in snapshotNodes)
                {
                    try
                    {
                        string timeString = XmlUtils.ExtractString(snapshot, "Time");
                        if (timeString.Length == 0)
                            continue;
                        DateTime time = DateTime.Parse(timeString);
                        string workloadName = GetWorkload(time, workloadTimes);
                        if (workloadName == null)
                        {
                            // Data is outside of "official" workloads. No point continuing parsing this snapshot
                            continue;
                        }

                        // The -1 start means a GPU temperature point is added only after some
                        // display adapter reading above -1 has been parsed.
                        double maxGpuTemp = -1;

                        foreach (XmlNode childNode in snapshot.ChildNodes)
                        {
                            if (childNode.Name == "Processors")
                            {
                                // Cores are numbered from 1 through the pre-increment below, so a
                                // four-core processor gives devices 1 to 4. Index 0 is used for
                                // the package-level CPU temperature, frequency and power and for
                                // GPU temperature.
                                int deviceIndex = 0;
                                double maxCoreTemp = 0;
                                double maxCoreFreq = 0;
                                foreach (XmlNode processor in childNode["Processor"]["Cores"])
                                {
                                    double coreTemp = XmlUtils.ExtractDouble(processor, "Temp", false);
                                    double coreFreq = XmlUtils.ExtractDouble(processor, "Freq", false);

                                    AddNewDataPoint(dataSeriesMap, time, workloadName, coreTemp, DataType.CORE_TEMPERATURE, ++deviceIndex);
                                    AddNewDataPoint(dataSeriesMap, time, workloadName, coreFreq, DataType.CORE_FREQUENCY, deviceIndex);

                                    if (coreTemp > maxCoreTemp)
                                        maxCoreTemp = coreTemp;
                                    if (coreFreq > maxCoreFreq)
                                        maxCoreFreq = coreFreq;
                                }

                                // ExtractDouble yields 0 for a missing value, so a maximum of 0
                                // means no positive reading and no CPU-level point is added.
                                if (maxCoreTemp > 0)
                                    AddNewDataPoint(dataSeriesMap, time, workloadName, maxCoreTemp, DataType.CPU_TEMPERATURE, 0);
                                if (maxCoreFreq > 0)
                                    AddNewDataPoint(dataSeriesMap, time, workloadName, maxCoreFreq, DataType.CPU_FREQUENCY, 0);
                            }

                            if (childNode.Name == "Device")
                            {
                                if ( childNode["Class"] != null )
                                {
                                String deviceType = XmlUtils.ExtractString(childNode, "Class").ToLower();
                                // The class text is lowercased and matched as a substring.
                                if (deviceType.Contains("display adapter"))
                                {
                                    double gpuTemp = System.Double.Parse(childNode["Temperature"]["Sensor"]["Value"].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                                    if (gpuTemp > maxGpuTemp)
                                        maxGpuTemp = gpuTemp;
                                }
                                else if (deviceType.Contains("processor"))
                                {
                                    double cpuPower = System.Double.Parse(childNode["Power"]["Sensor"]["Value"].InnerText, System.Globalization.CultureInfo.InvariantCulture);

                                    AddNewDataPoint(dataSeriesMap, time, workloadName, cpuPower, DataType.CPU_POWER, 0);
                                }
                            }
                            }
                        }
                        if (maxGpuTemp > -1)
                            AddNewDataPoint(dataSeriesMap, time, workloadName, maxGpuTemp, DataType.GPU_TEMPERATURE, 0);
                    }
                    catch (System.Exception)
                    {
                        // "empty" is normal, no need for notifications for every sample...
                    }
                }

                foreach (String key in dataSeriesMap.Keys)
                {
                    DataSeries series = dataSeriesMap[key];
                    dataSeriesList.Add(series);
                }
            }

            return dataSeriesList;
        }

        /// <summary>
        /// Each sample element gives one point, with its fps value rounded to one decimal when
        /// positive. Nothing is caught here, so malformed XML or an unparsable timestamp throws to
        /// the caller.
        /// </summary>
        public static DataSeries ParseFpsMonitoringData(string workloadName, string fpsData)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(fpsData);
            DataSeries fpsSeries = new DataSeries(ParseTest(workloadName), ParsePreset(workloadName), workloadName, DataType.FPS, 0);
            var snapshotList = xDoc.GetElementsByTagName("sample");
            foreach (XmlElement snapshot in snapshotList)
            {
                DateTime time = System.DateTime.Parse(XmlUtils.ExtractString(snapshot, "timestamp"));
                double fps = XmlUtils.ExtractDouble(snapshot, "fps", true);
                fpsSeries.Add(new DataPoint(fps, time));
            }

            return fpsSeries;
        }

        /// <summary>
        /// Workloads lacking either a begin or an end time are left out of the result.
        /// </summary>
        public static List <WorkloadTime> ExtractWorkloadTimes(XmlNodeList workloads)
        {
            var result = new List <WorkloadTime> ();
            for (int i = 0; i < workloads.Count; i++)
            {
                XmlNode workload = workloads.Item(i);
                string name = workload["name"].InnerText;
                XmlNode workStart = workload.SelectSingleNode("results/result/time_work_begin");
                XmlNode workEnd = workload.SelectSingleNode("results/result/time_work_end");

                if (workStart != null && workEnd != null)
                {
                    var startTime = System.DateTime.Parse(workStart.InnerText);
                    var endTime = System.DateTime.Parse(workEnd.InnerText);
                    result.Add(new WorkloadTime(name, startTime, endTime));
                }
            }
            return result;
        }

        private static void AddNewDataPoint(Dictionary<String, DataSeries> seriesMap, DateTime timeStamp, string workloadName, double value, string dataType, int deviceIndex)
        {
            var point = new DataPoint(value, timeStamp);
            // Example: workload w, type core_temperature and device 3 give the key
            // wcore_temperature3.
            string key = workloadName + dataType + System.Convert.ToString(deviceIndex);
            if (!seriesMap.ContainsKey(key))
            {
                seriesMap.Add(key, new DataSeries(ParseTest(workloadName), ParsePreset(workloadName), workloadName, dataType, deviceIndex));
            }
            seriesMap[key].Add(point);
        }

        /// <summary>
        /// Checks for the three test identifiers as substrings in this fixed order and returns an
        /// empty string when none is found.
        /// </summary>
        private static string ParseTest(string workloadName)
        {
            if (workloadName.Contains(Id.IceStorm))
            {
                return Id.IceStorm;
            }
            else if (workloadName.Contains(Id.CloudGate))
            {
                return Id.CloudGate;
            }
            else if (workloadName.Contains(Id.FireStrike))
            {
                return Id.FireStrike;
            }

            return "";
        }

        /// <summary>
        /// A name ending in X maps to Extreme, and every other name maps to Performance.
        /// </summary>
        private static string ParsePreset(string workloadName)
        {
            if (workloadName.EndsWith("X"))
            {
                return Id.Extreme;
            }

            return Id.Performance;
        }

        /// <summary>
        /// Both ends of each window are inclusive. When windows overlap, the earlier entry in the
        /// list wins.
        /// </summary>
        private static string GetWorkload(DateTime time, List <WorkloadTime> workloads)
        {
            foreach (WorkloadTime wtime in workloads)
                if (time >= wtime.StartTime && time <= wtime.EndTime)
                    return wtime.Name;
            return null;
        }
    }
}
