using VLToolServices.XML;

namespace VLToolServices.Classes_Statiques_Générales
{
    public static class SettingApplication
    {
        /// <summary>
        /// Remplit Variables à partir du fichier de configuration du service. Retourne false si
        /// DBType ou ConnectionString est vide, ou si un nombre est illisible.
        /// </summary>
        public static bool SetDBVariables()
        {
            Variables.DBType = Config.GetAttributeValue("DBType");
            Variables.ConnectionString = Config.GetAttributeValue("ConnectionString");
            Variables.ConfigurationTelmedex = Config.GetAttributeValue("ConfigurationTelmedex");
            if (string.IsNullOrEmpty(Variables.DBType) || string.IsNullOrEmpty(Variables.ConnectionString))
            {
                Log.WriteToLog("DBType ou ConnectionString est absent du fichier de configuration", "");
                return false;
            }
            if (!int.TryParse(Config.GetAttributeValue("TempsAvantVerif"), out Variables.TempsAvantVerif) ||
                !int.TryParse(Config.GetAttributeValue("PortGrouping"), out Variables.PortGrouping) ||
                !int.TryParse(Config.GetAttributeValue("PortVLLamp"), out Variables.PortVLLamp))
            {
                Log.WriteToLog("TempsAvantVerif, PortGrouping ou PortVLLamp n'est pas un nombre", "");
                return false;
            }
            return true;
        }
    }
}
