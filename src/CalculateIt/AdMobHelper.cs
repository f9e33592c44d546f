/*
 * Calls the static Java methods loadAd and destroy on a bundled Java class through raw JNI,
 * passing an Android view and, optionally, a test-device identifier.
 */
using System;
using Android.Runtime;

namespace CalculateIt
{
    public static class AdMobHelper
    {
        /// <summary>
        /// The class reference is resolved once, when AdMobHelper is first used, and shared by all
        /// three methods.
        /// </summary>
        static IntPtr _helperClass = JNIEnv.FindClass("calculateIt/admob/AdMobHelper");

        public static void LoadAd(Android.Views.View view)
        {
            IntPtr method = JNIEnv.GetStaticMethodID(_helperClass, "loadAd", "(Landroid/view/View;)V");

            JNIEnv.CallStaticVoidMethod(_helperClass, method, new JValue(view));
        }

        public static void LoadAd(Android.Views.View view, string sTestDevice)
        {
            // The JNI signature must match the Java parameter types exactly; this one selects the
            // loadAd overload that takes a View and a String.
            IntPtr method = JNIEnv.GetStaticMethodID(_helperClass, "loadAd", "(Landroid/view/View;Ljava/lang/String;)V");

            JNIEnv.CallStaticVoidMethod(_helperClass, method, new JValue(view), new JValue(new Java.Lang.String(sTestDevice)));
        }

        public static void Destroy(Android.Views.View view)
        {
            IntPtr method = JNIEnv.GetStaticMethodID(_helperClass, "destroy", "(Landroid/view/View;)V");

            JNIEnv.CallStaticVoidMethod(_helperClass, method, new JValue(view));
        }
    }
}
