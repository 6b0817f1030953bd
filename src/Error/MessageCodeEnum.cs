/*
 * Codes for specific error messages. Underlying values follow declaration order, so
 * unknown_generic_error is zero and is the default, and inserting a member shifts the values after
 * it.
 */
namespace UICore.Code.Error
{
    public enum MessageCodeEnum
    {
        unknown_generic_error,
        connection_to_3dmark_com_failed,
        online_validation_failed,
        network_problem_to_3dmark_com,
        window_focus_lost,
        directx_feature_query_failed,
        dx9_hardware_required,
        unknown_error_during_benchmark_run,
        result_xml_export_failed,
        result_load_failed,
        saving_results_failed,
        parsing_monitoring_data_failed,
        workload_canceled
    }
}
