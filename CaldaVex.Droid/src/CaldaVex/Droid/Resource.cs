#pragma warning disable 1591

namespace CaldaVex.Droid {
	
	
	public partial class Resource {
		
		public partial class Styleable {
			
			
			/// <summary>
			/// Private constructor keeps this class from being instantiated.
			/// </summary>
			private Styleable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f080000
			public static int cardview = 2131230720;
			
			// aapt resource value: 0x7f080001
			public static int text = 2131230721;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f0b0000
			public static int custom_toast = 2131427328;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f110000
			public const int image_share_filepaths = 2131820544;
			
			// aapt resource value: 0x7f110001
			public const int standalone_badge = 2131820545;
			
			// aapt resource value: 0x7f110002
			public const int standalone_badge_gravity_bottom_end = 2131820546;
			
			// aapt resource value: 0x7f110003
			public const int standalone_badge_gravity_bottom_start = 2131820547;
			
			// aapt resource value: 0x7f110004
			public const int standalone_badge_gravity_top_start = 2131820548;
			
			// aapt resource value: 0x7f110005
			public const int standalone_badge_offset = 2131820549;
			
			// aapt resource value: 0x7f110006
			public const int xamarin_essentials_fileprovider_file_paths = 2131820550;
			
			static Xml() {
				// Runs once before any Xml constant is read, so the IDs can be updated to the
				// values assigned when the app is packaged.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Private constructor keeps this class as a holder of constants only; it is never
			/// instantiated.
			/// </summary>
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
