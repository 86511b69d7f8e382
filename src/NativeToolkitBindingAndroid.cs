/*
 * Holds one Java-side object created by Init and forwards QR scan requests to it until Dispose
 * releases it.
 */
using UnityEngine;

public class NativeToolkitBindingAndroid
{
    const string nativeClassName = "com.brinotec.binding.NativeToolkit";

    static AndroidJavaObject nativeObject;
    public static bool Initialized;

    public static void Init(string manager)
    {
        nativeObject = new AndroidJavaObject(nativeClassName);
        if (nativeObject == null) return;
        // The manager name goes to the Java side, and only its boolean reply sets Initialized.
        Initialized = nativeObject.Call<bool>("initialize", manager);
    }

    public static void Dispose()
    {
        if (nativeObject == null) return;
        nativeObject.Dispose();
    }
    
    public static void ScanQRCode()
    {
        if (nativeObject == null) return;
        nativeObject.Call("qrScan");
    }   
}
