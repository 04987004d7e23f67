namespace VLToolServices.Classes_Statiques_Générales
{
    /// <summary>
    /// Journal du service : les entrées vont dans le journal de VLLampAPI, sous Log\ à côté du service.
    /// </summary>
    public static class Log
    {
        public static void WriteToLog(string strInfoSupp, string strErrorCode)
        {
            VLLampAPI.Log.WriteToLog(strInfoSupp, strErrorCode);
        }

        public static void WriteToTrace(string strInfo)
        {
            VLLampAPI.Log.WriteToLog(strInfo);
        }
    }
}
