#pragma warning disable 1591

namespace Pritarix.XF.Droid {
    
    
    /// <summary>
    ///  Wrapper for all resource identifiers
    ///  This class has been automatically generated with the Xamarin Resource Generator
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        
        public partial class Styleable {
            
            private Styleable() {
            }
        }
        
        public partial class Xml {
            
            // aapt resource value: 0x7F0F0000
            public static int xamarin_essentials_fileprovider_file_paths = 2131689472;
            
            static Xml() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
