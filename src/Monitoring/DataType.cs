/*
 * Holds the string keys that name each kind of monitored value, as matched against a series' Type.
 */
namespace UICore.Code.Monitoring
{
    public class DataType
    {
        /// <summary>
        /// Builds a new array on every call.
        /// </summary>
        public static string[] GetList ()
        {
            return new string[] {GPU_TEMPERATURE, CORE_FREQUENCY, CORE_TEMPERATURE, CPU_FREQUENCY, CPU_POWER, CPU_TEMPERATURE, FPS};
        }

        public static string GPU_TEMPERATURE = "gpu_temperature";
        public static string CORE_TEMPERATURE = "core_temperature";
        public static string CORE_FREQUENCY = "core_frequency";
        public static string CPU_TEMPERATURE = "cpu_temperature";
        public static string CPU_POWER = "cpu_power";
        public static string CPU_FREQUENCY = "cpu_frequency";
        public static string FPS = "fps";
    }
}
