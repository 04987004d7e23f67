namespace VLToolServices.Classes_Statiques_Générales
{
    /// <summary>
    /// Valeurs de configuration du service, remplies par SettingApplication.SetDBVariables.
    /// </summary>
    public static class Variables
    {
        public static bool ModeAutonome = false;
        // SQLSERVER, ORACLE ou ACCESS
        public static string DBType = "";
        public static string ConnectionString = "";
        // Minutes entre deux vérifications automatiques de la table grouping
        public static int TempsAvantVerif = 60;
        // SYNCLIENT, SYNSERVER ou vide
        public static string ConfigurationTelmedex = "";
        public static int PortGrouping;
        public static int PortVLLamp;
    }
}
