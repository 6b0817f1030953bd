/*
 * Holds the name and the start and end time of one workload, which the parser uses to assign
 * snapshots to a workload by inclusive time window.
 */
using System;

namespace UICore.Code.Monitoring
{
    public class WorkloadTime
    {
        public string Name { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }

        public WorkloadTime(string name, DateTime startTime, DateTime endTime)
        {
            Name = name;
            StartTime = startTime;
            EndTime = endTime;
        }
    }
}
