/*
 * Answers registry discovery and reporting requests with fixed results while logging each entry.
 * Discovery returns false and every report is an empty string. DetectionProvider.ReportDeviceList
 * reaches ReportAllFromRegistry only when its collection method is REGISTRY. The private
 * formatters each log, and only FormatToJSON returns non-empty text.
 */
using System.Xml;

using Newtonsoft.Json;

using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.HW.Detect;

namespace IXVEVO.Vision.HW.Detect
{
    class DetectionRegistry
    {
        private ILogger LogOut = new LoggerEngine("IXVEVO.Vision.HW.Detect.Discover.DetectionRegistry", 0);

        #region 3 methods of device discovery

        internal DetectionRegistry()
        {
            // Every log call in this class uses code 800000 + 12000 = 812000.
            LogOut.Dbg3((800000 + RtnCDetect.Code), "Creating object from DetectionRegistry", 0);
        }



        #region Method 1 Reader/Parser Registry
        

        /// <summary>
        /// Collects data from instance items in the collect register
        /// </summary>
        /// <returns>if sucess true for failure false</returns>
        internal bool DiscoverAllFromRegistry()
        {
            LogOut.Dbg3((800000 + RtnCDetect.Code), "Entering DiscoverAllFromRegistry", 0);
            // Returns false on every call; nothing is read from the registry.
            return false;
        }

        /// <summary>
        /// will take the incoming string property list and format the string by the incoming type
        /// </summary>
        /// <param name="inComingType">type of output</param>
        /// <returns>string of formatted list</returns>
        internal string ReportAllFromRegistry(ReportTypes inComingType)
        {
            LogOut.Dbg3((800000 + RtnCDetect.Code), string.Format("Entering ReportAllFromRegistry Incoming type enum:{0}", inComingType), 0);
            string returnValue = string.Empty;
            // The requested type is only logged; each ReportTypes value yields the same empty
            // string.
            return returnValue;
        }


        #endregion

        #endregion

        #region private helpers




        private string FormatToXML()
        {
            LogOut.Dbg3((800000 + RtnCDetect.Code), "FormatToXML", 0);
            string retVal = string.Empty;

            // The document is never filled or serialized; the empty retVal is what comes back.
            XmlDocument xmlDoc = new XmlDocument();
           


            return retVal;
        }

        private string FormatToJSON()
        {
            LogOut.Dbg3((800000 + RtnCDetect.Code), "FormatToJSON", 0);
            string retVal = string.Empty;
            
            // Serializes the literal text, so the result is that word in JSON quotes; indenting
            // changes nothing for a single string.
            retVal = Newtonsoft.Json.JsonConvert.SerializeObject("FormatToJSON", Newtonsoft.Json.Formatting.Indented);
            return retVal;
        }

        private string FormatToCSV()
        {
            LogOut.Dbg3((800000 + RtnCDetect.Code), "FormatToCSV", 0);
            string retVal = string.Empty;

            return retVal;
        }

        private string FormatToText()
        {
            LogOut.Dbg3((800000 + RtnCDetect.Code), "FormatToText", 0);
            string retVal = string.Empty;

            return retVal;
        }
        #endregion
    }

}
