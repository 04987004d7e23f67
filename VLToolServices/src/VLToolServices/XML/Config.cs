using System;
using System.Xml;
using VLToolServices.Classes_Statiques_Générales;

namespace VLToolServices.XML
{
    /// <summary>
    /// Classe qui s'occupe de traiter le fichier de configuration de l'application
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Rouvre le fichier de configuration et retourne le document.
        /// </summary>
        /// <returns></returns>
        private static XmlDocument _GetConfigDocument()
        {
            // Reloads the file on every call, so edits made on disk are seen without restarting.
            // The path is the service's executable (the assembly holding this class) plus
            // ".config". Returns null on failure, and callers then fail inside their own try block.
            try
            {
                // Declaration d'un document xml
                XmlDocument configDoc = new XmlDocument();
                // Lecture et chargement dans le document xml du fichier de configuration
                configDoc.Load(System.Reflection.Assembly.GetExecutingAssembly().Location + ".config");
                // returne le document
                return configDoc;
            }
            catch (Exception ex)
            {
                // The error is logged here, and the caller gets null instead of an exception.
                Log.WriteToLog("Erreur lors de l'ouverture du fichier de configuration", ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Rouvre le fichier en parametre et retourne le document
        /// </summary>
        /// <returns></returns>
        private static XmlDocument _GetConfigDocument(string strFileName)
        {
            // Same as the overload above, but takes an explicit path. Returns null if the file
            // cannot be loaded.
            try
            {
                // Declaration d'un document xml
                XmlDocument configDoc = new XmlDocument();
                // Lecture et chargement dans le document xml du fichier de configuration
                configDoc.Load(strFileName);
                // returne le document
                return configDoc;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de la l'ouverture du fichier de configuration", ex.ToString());
                return null;
            }
        }



        /// <summary>
        /// Recupère l'attribut demandé dans le fichier de configuration
        /// </summary>
        /// <param name="strAttributeName">Nom de l'attribut a recupèrer</param>
        /// <returns></returns>
        public static string GetAttributeValue(string strAttributeName)
        {
            try
            {
                XmlDocument configDoc = _GetConfigDocument();
                // Every "setting" element anywhere in the document is scanned, whatever its
                // parent.
                XmlNodeList objNodeList = configDoc.GetElementsByTagName("setting");
                // Stays empty when no setting matches, so a missing setting and an empty value
                // look the same to the caller.
                string strReturn = "";

                foreach (XmlNode objNode in objNodeList)
                {
                    // The name match ignores case. A "setting" element without a "name" attribute
                    // throws here, and the whole lookup returns "". The first match wins.
                    if (objNode.Attributes["name"].Value.ToUpper() == strAttributeName.ToUpper())
                    {
                        // InnerText joins all descendant text, so <setting
                        // name="x"><value>5</value></setting> gives "5".
                        strReturn = objNode.InnerText;
                        break;
                    }
                }

                return strReturn;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Une erreur s'est produite lors de la récupération des valeurs dans le fichier de configuration du service", ex.ToString());
                // Any failure, including a file that could not be loaded, comes back as "" rather
                // than an exception.
                return "";
            }
        }


        /// <summary>
        /// Recupère l'attribut demandé dans le fichier de configuration
        /// </summary>
        /// <param name="strAttributeName">Nom de l'attribut a recupèrer</param>
        /// <returns></returns>
        public static string GetAttributeValue(string strAttributeName, string strFileName)
        {
            try
            {
                XmlDocument configDoc = _GetConfigDocument(strFileName);
                // Same lookup rules as the overload above, applied to the given file.
                XmlNodeList objNodeList = configDoc.GetElementsByTagName("setting");
                string strReturn = "";

                foreach (XmlNode objNode in objNodeList)
                {
                    // The match ignores case. The first match wins, and a setting without a "name"
                    // attribute aborts the lookup.
                    if (objNode.Attributes["name"].Value.ToUpper() == strAttributeName.ToUpper())
                    {
                        strReturn = objNode.InnerText;
                        break;
                    }
                }

                return strReturn;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Une erreur s'est produite lors de la récupération des valeurs dans le fichier de configuration du service", ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// Met a jour le fichier de configuration de l'application
        /// </summary>
        /// <param name="strAttributeName">Nom de l'attribut qui va être remplacé</param>
        /// <param name="strNewContent">Contenu que doit avoir l'attribut selectionné</param>
        /// <returns></returns>
        public static bool UpdateAttributeValue(string strAttributeName, string strNewContent)
        {
            try
            {
                XmlDocument configDoc = _GetConfigDocument();
                // The document is reloaded here, so the save writes back the current file content
                // plus this one change.
                XmlNodeList objNodeList = configDoc.GetElementsByTagName("setting");

                foreach (XmlNode objNode in objNodeList)
                {
                    if (objNode.Attributes["name"].Value.ToUpper() == strAttributeName.ToUpper())
                    {
                        // All existing children are replaced by a single value element.
                        // strNewContent is escaped, so it is stored as text, '&' and '<' included.
                        objNode.InnerXml = "<value>" + System.Security.SecurityElement.Escape(strNewContent) + "</value>";
                        // The file is saved only when a match is found, and only the first
                        // matching setting is changed.
                        configDoc.Save(System.Reflection.Assembly.GetExecutingAssembly().Location + ".config");
                        return true;
                    }
                }
                // No setting with that name: the file is left untouched.
                return false;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Une erreur s'est produite lors de la récupération des valeurs dans le fichier de configuration du service", ex.ToString());
                return false;
            }
        }
    }
}
