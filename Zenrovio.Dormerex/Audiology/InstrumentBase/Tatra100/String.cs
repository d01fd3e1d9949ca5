#pragma warning disable 1591

namespace Audiology.InstrumentBase.Tatra100 {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public class Resource {
        
        /// <summary>
        /// The generated IDs are refreshed before first use of the class, so the literal values may
        /// be replaced at runtime.
        /// </summary>
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public Resource() {
        }

        public class Attribute {
            
            static Attribute() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Attribute() {
            }
        }

        /// <summary>
        /// Read library_name only through this class so that the static constructor runs first.
        /// </summary>
        public class String {
            
            // aapt resource value: 0x7f020000
            public static int library_name = 2130837504;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
    }
}
#pragma warning restore 1591
