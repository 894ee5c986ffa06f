using System.Reflection;

namespace LandaTix.Code
{
    public static class SchemeHelper
    {
        /// <summary>
        /// The assembly whose embedded resources the custom scheme serves: the program itself.
        /// </summary>
        public static Assembly GetSchemeAssembley()
        {
            return typeof(SchemeHelper).Assembly;
        }
    }
}
