/*
 * Loads the Zenrovio.Dormerex assembly through reflection and creates the HIA programming service
 * type, matching its name without regard to case. The handle is its only constructor argument, and
 * the result is cast to IProgrammingService.
 */
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    class ProgrammingServiceFactory
    {
        public static IProgrammingService Create(string programmerHandle)
        {
            string assemblyName = "Zenrovio.Dormerex";
            string typeName = "Zenrovio.Dormerex.Audiology.CommunicationsBase.Hia.HIAProgrammingService";
            Assembly assembly = Assembly.Load(assemblyName);
            return (IProgrammingService)assembly.CreateInstance(typeName, true, BindingFlags.CreateInstance,
                null, new object[] { programmerHandle }, null, null);
        }
    }
}
