/*
 * Gives shared access to the platform's IXCrossCropImage implementation. Current looks it up
 * through the Xamarin.Forms DependencyService on first read and caches the result in a Lazy, so
 * later reads return the same instance. If nothing is registered, the lookup yields null, and that
 * null is cached as well.
 */
using System;
using Plugin.Connectivity.Abstractions;

namespace XCrossCropImage.SourceCode.DPServices
{
    public class CrossXMethod
    {
        /// <summary>
        /// With PublicationOnly, concurrent first calls may each run CreateXCrossCropImage, but only one
        /// result is kept.
        /// </summary>
        static readonly Lazy<IXCrossCropImage> Implementation = new Lazy<IXCrossCropImage>(() => CreateXCrossCropImage(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// Only builds the exception and does not throw it; the caller decides whether to throw.
        /// </summary>
        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
        }

        public static IXCrossCropImage Current
        {
            get
            {
                return Implementation.Value;
            }
        }

        static IXCrossCropImage CreateXCrossCropImage()
        {
            return Xamarin.Forms.DependencyService.Get<IXCrossCropImage>();
        }
    }
}
