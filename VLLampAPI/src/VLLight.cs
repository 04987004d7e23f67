/*
 * Drives the first lamp returned by Punchy.API.GetLights, mapping states (log, pause, recording,
 * huis clos, message) onto colour slots stored in the lamp. When asked, the constructor finds the
 * lamp and then loads brightness and slot colours from the ini file through configLightFromIni;
 * LightSet reports the outcome. Each public method looks up the lamp again if the field is null,
 * then calls the library. Errors are logged through Log and returned as false. A colour name of
 * "aucune" disables a slot: configLightFromIni does not write it and setLight does not turn it on.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using Punchy.Constants;
namespace VLLampAPI
{
    public class VLLight
    {
        /// <summary>
        /// Stays null until getLightObject finds a lamp; every method that uses it retries the
        /// lookup first.
        /// </summary>
        private Punchy.API.Light light;
        /// <summary>
        /// These cache the last values read from the ini. The colour strings start null, and
        /// GetAttributeValueIni returns "" rather than null, so the first configuration writes
        /// every slot not set to "aucune".
        /// </summary>
        private int Intensite;
        private string LogColor;
        private string RecordColor;
        private string PauseColor;
        private string RestrictionColor;
        public bool LightSet;
        BackgroundWorker bw = new BackgroundWorker();

        #region fonctions Public

        /// <summary>
        /// With bSetColor false, finding a lamp is enough for LightSet to be true, and the colour
        /// fields stay null.
        /// </summary>
        public VLLight(bool bSetColor)
        {
            if (getLightObject())
            {
                if (bSetColor)
                    LightSet = configLightFromIni();
                else
                    LightSet = true;
            }
            else
                LightSet = false;
        }

        private VLLight()
        {
        }

        ~VLLight()
        {
        }

        public bool closeLight()
        {
            return setLight(ColorSlotEnum.CLOSELIGHT);
        }

        public bool setLightToLog()
        {
            return setLight(ColorSlotEnum.COLORSLOT1);
        }

        public bool setLightToPause()
        {
            return setLight(ColorSlotEnum.COLORSLOT2);
        }

        public bool setLightToRecording()
        {
            return setLight(ColorSlotEnum.COLORSLOT3);
        }

        public bool setLightToHuisClos()
        {
            return setLight(ColorSlotEnum.COLORSLOT4);
        }
        public bool setLightToMessage()
        {
            return setLight(ColorSlotEnum.COLORSLOT5);
        }

        /// <summary>
        /// Convert.ToByte throws for values outside 0 to 255, for example 300. That error is logged
        /// and the method returns false.
        /// </summary>
        public bool setLightBrightness(int nBrightness)
        {
            if (light == null)
            {
                if (!getLightObject())
                    return false;
            }
            try
            {
                light.SetBrightness(Convert.ToByte(nBrightness));
                return true;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de la modification de l'intensité de la lumière.", e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Slot numbers 1 to 6 map to Color1 to Color6. Any other number returns false without
        /// touching the lamp.
        /// </summary>
        public bool setColorSlotColor(int slotNumber, string strColorName)
        {
            if (light == null)
            {
                if (!getLightObject())
                    return false;
            }
            try
            {
                switch (slotNumber)
                {
                    case 1:
                        light.SaveColor(Color.FromName(strColorName), ColorSlot.Color1);
                        return true;
                    case 2:
                        light.SaveColor(Color.FromName(strColorName), ColorSlot.Color2);
                        return true;
                    case 3:
                        light.SaveColor(Color.FromName(strColorName), ColorSlot.Color3);
                        return true;
                    case 4:
                        light.SaveColor(Color.FromName(strColorName), ColorSlot.Color4);
                        return true;
                    case 5:
                        light.SaveColor(Color.FromName(strColorName), ColorSlot.Color5);
                        return true;
                    case 6:
                        light.SaveColor(Color.FromName(strColorName), ColorSlot.Color6);
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de la modification de la couleur.", e.ToString());
                return false;
            }
        }

        #endregion

        #region fonctions Private

        /// <summary>
        /// The public setters map log to slot 1, pause to 2, recording to 3, huis clos to 4 and
        /// message to 5.
        /// </summary>
        private enum ColorSlotEnum
        {
            CLOSELIGHT,
            COLORSLOT1,
            COLORSLOT2,
            COLORSLOT3,
            COLORSLOT4,
            COLORSLOT5,
            COLORSLOT6
        }
        
        private bool getLightObject()
        {
            try
            {
                //on prend la première lampe trouvée.
                light = Punchy.API.GetLights().FirstOrDefault();
                // When no lamp is connected, FirstOrDefault gives null, and this returns false
                // without logging.
                return light != null;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de la récupération de l'objet", e.ToString());
                light = null;
                LightSet = false;
                return false;
            }
        }

        private bool configLightFromIni()
        {
            try
            {
                //récupération des infos dans l'ini
                int nIntensite = Convert.ToInt32(IniFile.GetAttributeValueIni("intensite"));//attention en minuscule
                string strLogColor = IniFile.GetAttributeValueIni("logcolor");//attention à la casse
                string strRecordColor = IniFile.GetAttributeValueIni("recordcolor");//attention à la casse
                string strPauseColor = IniFile.GetAttributeValueIni("pausecolor");//attention à la casse
                string strRestrictionColor = IniFile.GetAttributeValueIni("restrictioncolor");//attention à la casse

                // The ini is read before the lamp check, so a missing lamp still costs one full
                // read of the file.
                if (light == null)
                {
                    if (!getLightObject())
                        return false;
                }

                //on regarde s'il faut changer les infos
                if (nIntensite != Intensite)
                {
                    Intensite = nIntensite;
                    setLightBrightness(Intensite);
                }
                if (strLogColor != LogColor)
                {
                    LogColor = strLogColor;
                    // These slot numbers must match the ones setLight uses: 1 log, 2 pause, 3
                    // record, 4 restriction.
                    if (LogColor != "aucune")
                        setColorSlotColor(1, LogColor);
                }
                if (strPauseColor != PauseColor)
                {
                    PauseColor = strPauseColor;
                    if (PauseColor != "aucune")
                        setColorSlotColor(2, PauseColor);
                }
                if (strRecordColor != RecordColor)
                {
                    RecordColor = strRecordColor;
                    if (RecordColor != "aucune")
                        setColorSlotColor(3, RecordColor);
                }
                if (strRestrictionColor != RestrictionColor)
                {
                    RestrictionColor = strRestrictionColor;
                    if (RestrictionColor != "aucune")
                        setColorSlotColor(4, RestrictionColor);
                }
                return true;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de la configuration de la lumière", e.ToString());
                return false;
            }
        }

        private bool setLight(ColorSlotEnum slot)
        {
            if (light == null)
            {
                if (!getLightObject())
                    return false;
            }
            try
            {
                switch (slot)
                {
                    case ColorSlotEnum.CLOSELIGHT:
                        light.TurnOff();
                        break;

                    case ColorSlotEnum.COLORSLOT1:
                        // With "aucune", the lamp is left as it is and the method still returns
                        // true. A null field, left when no configuration ran, does not match, so
                        // the slot turns on with whatever colour the lamp holds.
                        if (LogColor != "aucune")
                            light.TurnOn(ColorSlot.Color1);
                        break;

                    case ColorSlotEnum.COLORSLOT2:
                        if (PauseColor != "aucune")
                            light.TurnOn(ColorSlot.Color2);
                        break;

                    case ColorSlotEnum.COLORSLOT3:
                        if (RecordColor != "aucune")
                            light.TurnOn(ColorSlot.Color3);
                        break;

                    case ColorSlotEnum.COLORSLOT4:
                        if (RestrictionColor != "aucune")
                            light.TurnOn(ColorSlot.Color4);
                        break;

                    // Slots 5 and 6 have no ini entry, so they show whatever colour is already
                    // stored in the lamp.
                    case ColorSlotEnum.COLORSLOT5:
                        light.TurnOn(ColorSlot.Color5);
                        break;

                    case ColorSlotEnum.COLORSLOT6:
                        light.TurnOn(ColorSlot.Color6);
                        break;

                    default:
                        return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Une erreur est survenu lors de la modification de la couleure de la lumière", e.ToString());
                return false;
            }
        }

        #endregion
    }
}
