/*
 * Holds one shared instance, made by the private constructor and handed by GetInstance to every
 * caller.
 */
namespace IXVEVO.Vision.HW.Detect
{
  internal class DetectionData
    {
        // singleton
        static DetectionData moduleData = new DetectionData();
        private DetectionData()
        {
        }
        public static DetectionData GetInstance()
        {
            return moduleData;
        }

    }
}
