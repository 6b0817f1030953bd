/*
 * Feeds hand-built XML and series into the monitoring code. ExtractWorkloadTimes reads workload
 * time windows, ParseSystemInfoMonitoringData sorts hardware snapshots into series per workload,
 * data type and device, and ParseFpsMonitoringData turns an FPS log into one series. The
 * collection tests cover Synchronize, CreateCollection joining workloads end to end, and a CSV
 * round trip. All times are offsets in seconds from one fixed instant, so expected values can be
 * written as small numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using UICore.Code;
using UICore.Code.Monitoring;
using Xunit;

namespace UICore.Tests
{
    public class MonitoringTests
    {
        private static readonly DateTime Start = new DateTime(2026, 1, 2, 10, 0, 0);

        private static string At(int seconds)
        {
            return Start.AddSeconds(seconds).ToString("s", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds one snapshot with two cores at the given temperatures and frequencies 3000 and
        /// 3200, a display adapter temperature of 70 and a processor power of 45.5; the invariant
        /// culture keeps a dot as the decimal separator.
        /// </summary>
        private static string Snapshot(int seconds, double core1, double core2)
        {
            return "<Snapshot><Time>" + At(seconds) + "</Time>" +
                "<Processors><Processor><Cores>" +
                "<Core><Temp>" + core1.ToString(CultureInfo.InvariantCulture) + "</Temp><Freq>3000</Freq></Core>" +
                "<Core><Temp>" + core2.ToString(CultureInfo.InvariantCulture) + "</Temp><Freq>3200</Freq></Core>" +
                "</Cores></Processor></Processors>" +
                "<Device><Class>Display adapter</Class><Temperature><Sensor><Value>70</Value></Sensor></Temperature></Device>" +
                "<Device><Class>Processor</Class><Power><Sensor><Value>45.5</Value></Sensor></Power></Device>" +
                "</Snapshot>";
        }

        /// <summary>
        /// Each point gets Y equal to ten times its second, a timestamp that many seconds after
        /// Start, and X equal to the second itself; for seconds 1.5 and 2 the Y values are 15 and
        /// 20.
        /// </summary>
        private static DataSeries Series(string workload, string type, params double[] seconds)
        {
            var series = new DataSeries(Id.IceStorm, Id.Performance, workload, type, 0);
            foreach (double s in seconds)
            {
                series.Add(new DataPoint(s * 10, Start.AddSeconds(s)) { X = s });
            }
            return series;
        }

        [Fact]
        public void SamplesFallIntoTheirWorkloadsSeriesPerTypeAndDevice()
        {
            var definition = new XmlDocument();
            definition.LoadXml("<workloads>" +
                "<workload><name>IceStormGt1</name><results><result><time_work_begin>" + At(0) + "</time_work_begin>" +
                "<time_work_end>" + At(10) + "</time_work_end></result></results></workload>" +
                "<workload><name>IceStormGt2</name><results><result><time_work_begin>" + At(20) + "</time_work_begin></result></results></workload>" +
                "</workloads>");
            // The second workload has a begin time but no end, so only the first yields a time
            // window, and that window ends at second 10.
            List<WorkloadTime> times = MonitoringDataParser.ExtractWorkloadTimes(definition.SelectNodes("//workload"));
            WorkloadTime time = Assert.Single(times);
            Assert.Equal("IceStormGt1", time.Name);
            Assert.Equal(Start.AddSeconds(10), time.EndTime);

            var systemInfo = new XmlDocument();
            systemInfo.LoadXml("<System_Info><CPUID_Info><Monitoring_Info>" +
                Snapshot(1, 50, 60) + Snapshot(5, 65, 55) + Snapshot(15, 90, 90) +
                "</Monitoring_Info></CPUID_Info></System_Info>");
            // The snapshot at second 15 lies after the window's end, so each series holds only the
            // samples from seconds 1 and 5.
            DataSeriesCollection collection = MonitoringDataParser.ParseSystemInfoMonitoringData(times, systemInfo);

            Assert.Equal(8, collection.Count());
            // Cores are numbered from 1, so device 2 is the second core with 60 and then 55, and
            // device 3 does not exist on a two-core processor.
            DataSeries core2 = collection.Get(Id.IceStorm, Id.Performance, "IceStormGt1", DataType.CORE_TEMPERATURE, 2);
            Assert.Equal(new[] { 60.0, 55.0 }, core2.GetAll().Select(p => p.Y));
            // The CPU-wide series use device 0, and the temperature takes the hottest core of each
            // snapshot: max(50, 60) = 60 and max(65, 55) = 65.
            DataSeries cpuMax = collection.Get(Id.IceStorm, Id.Performance, "IceStormGt1", DataType.CPU_TEMPERATURE, 0);
            Assert.Equal(new[] { 60.0, 65.0 }, cpuMax.GetAll().Select(p => p.Y));
            Assert.Equal(3200, collection.Get(Id.IceStorm, Id.Performance, "IceStormGt1", DataType.CPU_FREQUENCY, 0).MaxValue);
            Assert.Equal(70, collection.Get(Id.IceStorm, Id.Performance, "IceStormGt1", DataType.GPU_TEMPERATURE, 0).MinValue);
            Assert.Equal(45.5, collection.Get(Id.IceStorm, Id.Performance, "IceStormGt1", DataType.CPU_POWER, 0).Get(1).Y);
            Assert.Null(collection.Get(Id.IceStorm, Id.Performance, "IceStormGt1", DataType.CORE_TEMPERATURE, 3));
        }

        [Fact]
        public void FpsSamplesFormASeriesOfTheWorkload()
        {
            // The test and the preset come from the workload id, and 59.94 is stored as 59.9.
            DataSeries fps = MonitoringDataParser.ParseFpsMonitoringData(Id.L11GT1X,
                "<fps><sample><timestamp>" + At(1) + "</timestamp><fps>59.94</fps></sample>" +
                "<sample><timestamp>" + At(2) + "</timestamp><fps>61</fps></sample></fps>");
            Assert.Equal(Id.FireStrike, fps.Test);
            Assert.Equal(Id.Extreme, fps.Preset);
            Assert.Equal(DataType.FPS, fps.Type);
            Assert.Equal(new[] { 59.9, 61.0 }, fps.GetAll().Select(p => p.Y));
            Assert.Equal(Start.AddSeconds(2), fps.Get(1).TimeStamp);
        }

        [Fact]
        public void SynchronizeRescalesToSecondsAndDropsTheEnds()
        {
            var collection = new DataSeriesCollection();
            // The FPS points are given out of time order as seconds 10, 0, 2 and 5, and only 2 and
            // 5 remain; of the temperature points at 0.2 and 4, only 4 remains.
            collection.Add(Series(Id.L9GT1, DataType.FPS, 10, 0, 2, 5));
            collection.Add(Series(Id.L9GT1, DataType.GPU_TEMPERATURE, 0.2, 4));
            collection.Synchronize();

            Assert.Equal(new[] { 2.0, 5.0 }, collection.Get(0).GetAll().Select(p => p.X));
            Assert.Equal(new[] { 4.0 }, collection.Get(1).GetAll().Select(p => p.X));
        }

        [Fact]
        public void CreateCollectionLaysLaterWorkloadsEndToEndAndMarksThem()
        {
            var collection = new DataSeriesCollection();
            // GT1 ends at X 60, and the GT2 points at 2 and 3 are shifted by that end to 62 and
            // 63; the starts of the two workloads, 1 and 60, each appear twice in the expected
            // list and match the marker positions.
            collection.Add(Series(Id.L9GT1, DataType.FPS, 1, 2, 60));
            collection.Add(Series(Id.L9GT2, DataType.FPS, 2, 3));
            collection.Add(Series(Id.L9GT2, DataType.CPU_POWER, 2, 3));

            DataSeriesCollection all = collection.CreateCollection(Id.IceStorm, Id.Performance,
                new[] { Id.L9GT1, Id.L9GT2 }, new[] { DataType.FPS });
            DataSeries total = Assert.Single(all.GetAll());
            Assert.Equal(Id.All, total.Workload);
            Assert.Equal(new[] { 1.0, 1, 2, 60, 60, 62, 63 }, total.GetAll().Select(p => p.X));
            Assert.Equal(new[] { Id.L9GT1, Id.L9GT2 }, total.GetMarkers().Select(m => m.ID));
            Assert.Equal(new[] { 1.0, 60 }, total.GetMarkers().Select(m => m.X));
            // CreateCollection does not shift the source series: the GT2 series here still starts
            // at X 2.
            Assert.Equal(2, collection.Get(1).Get(0).X);

            var emptyFirst = new DataSeriesCollection();
            emptyFirst.Add(new DataSeries(Id.IceStorm, Id.Performance, Id.L9GT1, DataType.FPS, 0));
            emptyFirst.Add(Series(Id.L9GT2, DataType.FPS, 2));
            total = Assert.Single(emptyFirst.CreateCollection(Id.IceStorm, Id.Performance,
                new[] { Id.L9GT1, Id.L9GT2 }, new[] { DataType.FPS }).GetAll());
            // With an empty first series the offset stays 0, so the second workload's point keeps
            // X 2, after two points at 0.
            Assert.Equal(new[] { 0.0, 0, 2 }, total.GetAll().Select(p => p.X));
        }

        [Fact]
        public void CsvExportedAndImportedGivesTheSameSeries()
        {
            var collection = new DataSeriesCollection();
            collection.Add(Series(Id.L9GT1, DataType.FPS, 1.5, 2));
            // A series with no points, on device 3, is exported too and is still found after
            // import.
            collection.Add(new DataSeries(Id.FireStrike, Id.Extreme, Id.L11PTX, DataType.CORE_TEMPERATURE, 3));
            string csv = collection.ExportToCsv();

            DataSeriesCollection imported = DataSeriesCollection.ImportFromCsv(csv);
            Assert.Equal(csv, imported.ExportToCsv());
            DataSeries fps = imported.Get(Id.IceStorm, Id.Performance, Id.L9GT1, DataType.FPS, 0);
            Assert.Equal(new[] { 15.0, 20 }, fps.GetAll().Select(p => p.Y));
            Assert.NotNull(imported.Get(Id.FireStrike, Id.Extreme, Id.L11PTX, DataType.CORE_TEMPERATURE, 3));

            // Replacing the number 1.5 with a word makes the whole import give an empty
            // collection, which also loses the series that had no points.
            Assert.Equal(0, DataSeriesCollection.ImportFromCsv(csv.Replace("1.5;", "one;")).Count());
        }
    }
}
