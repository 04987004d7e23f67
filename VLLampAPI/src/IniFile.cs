using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using Punchy.Constants;
namespace VLLampAPI
{
    public static class IniFile
    {
        /// <summary>
        /// Resolved once, from the host program's folder (its AppDomain base directory) rather than
        /// the folder holding this library.
        /// </summary>
        public static string strIniFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VLLampAPI.ini");
        
        /// <summary>
        /// Renvoie le chemin d'accés du fichier de configuration
        /// </summary>
        static private String _GetFilePathIni()
        {
            try
            {
                return strIniFilePath;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de l'obtention du chemin d'accès pour le fichier de configuration", e.ToString());
                return "";
            }
        }
        
        /// <summary>
        /// Renvoi la valeur de la clé recherchée, en minuscules
        /// </summary>
        static public string GetAttributeValueIni(string strAttributeName)
        {
            string line;
            try
            {
                using (StreamReader file = new System.IO.StreamReader(_GetFilePathIni()))
                {
                    while ((line = file.ReadLine()) != null)
                    {
                        // Any line containing ';' is skipped whole, so a value that holds ';' can
                        // never be read.
                        if (!line.Contains(';'))
                        {
                            // The first line containing the name anywhere, ignoring case, wins;
                            // the key need not start the line.
                            if (line.ToLower().Contains(strAttributeName.ToLower()))
                            {
                                // Keeps the text between the first and second '=', trimmed, so
                                // "key = value" reads as "key=value". A matched line with no '='
                                // throws here and the method returns "".
                                line = line.Split('=')[1].Trim().ToLower();
                                break;
                            }
                        }
                    }
                    // When nothing matched, line is null here and "" is returned.
                    if (string.IsNullOrEmpty(line)) return "";

                    // Lets callers parse yes/no settings as booleans.
                    if (line == "oui") line = "true";
                    else if (line == "non") line = "false";
                    file.Close();
                    file.Dispose();
                    return line;
                }
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de l'obtention d'une valeur dans le fichier de configuration(Section ini)", e.ToString());
                return "";
            }
        }

        /// <summary>
        /// Retourne la date de la derniere modification du fichier de conf
        /// </summary>
        static public DateTime GetLastTimeFileModified()
        {
            try
            {
                return File.GetLastWriteTime(_GetFilePathIni());
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de l'obtention de la date de dernière modification du fichier de configuration", e.ToString());
                return new DateTime(2000, 1, 1);
            }
        }
    }
}
