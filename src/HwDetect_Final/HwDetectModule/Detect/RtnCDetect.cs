/*
 * Supplies the module's fixed base log code, 12000, which the detection classes add offsets to.
 */
namespace IXVEVO.Vision.HW.Detect
{
    public static class RtnCDetect
    {
        private static int returnCode = 12000;

        public static int Code 
        {
            get 
            {
                return returnCode;
            }
        }
    
    }

}
