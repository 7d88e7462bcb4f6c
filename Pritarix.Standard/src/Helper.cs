/*
 * Holds the library's static Init method, whose body does nothing when called.
 */
namespace Pritarix.Standard
{
    /// <summary>
    /// Try to manage the lib
    /// </summary>
  
   
    public static class Helper
    {
        public static void Init()
        {

        }

       
    }
}
