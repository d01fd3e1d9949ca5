// BestFitServiceFactory Class
using System;
using System.Globalization;
// This class will use the Config Loader to find the BestFitServices assoicated with Product Family Keys, create instances of those
// classes (casted as IBestFit Interface)and return those instances back to the caller.
namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// BestFit factory for dynamically creating instances of an IBestFit object.
    /// See BestFit.config which contains the mapping of an Instrument object and an instance name of the BestFit object.
    /// </summary>
    public class BestFitServiceFactory
    {  
        /// <summary>
        /// This method returns an IBestFit according to the BestFit.config file using the AudiologyInstrument Arguement.
        /// </summary>
        /// <param name="BestFitKey"></param>
        public static IBestFit Create(int BestFitKey)
        {
            // Each call builds a fresh config loader and a fresh service instance; nothing is
            // cached here.
            BestFitConfigLoader bestFitConfigLoader;

            try
            {
                // Create the instance of the ConfigLoader
                bestFitConfigLoader = new BestFitConfigLoader();
            }
            catch (Exception ex)
            {
                // Every failure is wrapped in AudiologyException, so callers need to catch only
                // that type and read the inner exception for the cause.
                throw new AudiologyException("Failed to create the ConfigLoader.", ex);
            }

            // Place the inputs into the ConfigLoader Keys Property
            bestFitConfigLoader.Keys.Set("ProductFamilyID", BestFitKey.ToString(CultureInfo.InvariantCulture));
            // Select the Matching Path in the BestFit.config file
            if (bestFitConfigLoader.SelectConfigEntry() == null)
            {
                // A null selection means no entry matched this key, so no object is created.
                throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "Could not create an BestFitService because ProductFamilyID {0} was not found in the BestFit.config file.", BestFitKey));
            }

            object returnedObject;
            try
            {
                // Create an instance of a BestFit service.
                returnedObject = bestFitConfigLoader.CreateSelectedObject();
            }
            catch (Exception e)
            {
                throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "Cannot create an BetFitService for ProductFamilyID {0} because an instance of AudiologyInstrumentBuilder class '{1}' cannot be created from assembly '{2}'.  Double-check that the full namespace of the class is provided.", BestFitKey, bestFitConfigLoader.SelectedClassName, bestFitConfigLoader.SelectedAssemblyName), e);
            }

            //Cast to IBestFit and return the value.
            IBestFit bestFit;
            try
            {
                // A direct cast throws InvalidCastException when the type lacks IBestFit; that
                // exception is wrapped below with the class name for diagnosis.
                bestFit = (IBestFit)returnedObject;
            }
            catch (Exception e)
            {
                throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "An instance of BestFitService class '{0}' was found and created, however it does NOT support the IBestFit interface which is required.", bestFitConfigLoader.SelectedClassName), e);
            }

            return bestFit;
        }
    }
}
