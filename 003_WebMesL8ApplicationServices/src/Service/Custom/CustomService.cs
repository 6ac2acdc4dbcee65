/*
 * Forwards batch, material and supplier sync data and AGV call requests to the group MES API, but
 * only when the configured profile enables it. The three sync methods start a background post and
 * return at once. CallAgv waits for the reply and turns it into an error string plus a task id.
 */
using One;
using System.Threading.Tasks;
using WebMes_L8.Application.Services.IService.Custom;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.Service.Custom
{
    public class CustomService : ICustomService
    {
        /// <summary>
        /// Static, so every instance shares it, and each constructor call sets it again from
        /// Config.Profile.
        /// </summary>
        private static bool CanUseAgv = false;
        public CustomService()
        {
            if (Config.Profile == "sylerex")
            {
                CustomService.CanUseAgv = true;
                return;
            }
            CustomService.CanUseAgv = false;
        }
        public void SyncBatchInfo(BatchSyncModel model)
        {
            if (CanUseAgv)
            {
                // The task is not awaited, so the caller never sees its result or exceptions.
                Task.Run(() => MesGroupApiClient.MesGroupApiPost("SyncBatchInfo", model));
            }
        }

        public void SyncMaterialInfo(MaterialSyncModel model)
        {
            if (CanUseAgv)
            {
                Task.Run(() => MesGroupApiClient.MesGroupApiPost("SyncMaterialInfo", model));
            }
        }

        public void SyncSupplierInfo(SupplierSyncModel model)
        {
            if (CanUseAgv)
            {
                Task.Run(() => MesGroupApiClient.MesGroupApiPost("SyncSupplierInfo", model));
            }
        }

        /// <summary>
        /// Returns null on success and also when AGV use is off; only an ok reply fills taskId from
        /// Data["taskId"].
        /// </summary>
        public string CallAgv(AgvCallModel model, out string taskId)
        {
            taskId = string.Empty;
            if (CanUseAgv)
            {
                var apiResult = MesGroupApiClient.MesGroupApiPost("CallAgv", model);
                if (apiResult == null)
                {
                    // A missing reply returns an empty string instead of null, and taskId stays
                    // empty.
                    return "";
                }
                // The status is lower-cased before comparing, so any casing of "ok" counts as
                // success; otherwise the API message or a default text is returned.
                if (apiResult.Status.Lower() != "ok")
                {
                    return apiResult.Message.IsEmpty() ? "AGV 叫料失败" : apiResult.Message;
                }
                taskId = apiResult.Data["taskId"];
                return null;
            }
            return null;
            
        }
    }
}
