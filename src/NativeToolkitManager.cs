/*
 * Keeps one instance per scene that sets up the Android binding on Awake and raises
 * OnKeyBackPressed when Escape is pressed. It relays QR scan results that arrive through
 * ScanQRCodeCallback to subscribers, and OnDestroy of the kept instance releases the binding.
 */
using System;
using UnityEngine;

public class NativeToolkitManager : MonoBehaviour
{
    public event Action OnKeyBackPressed;
    public static NativeToolkitManager Instance = null;

    public event Action<string> OnScanQRCodeCallback;

    public void Awake()
    {
        if (Instance != null && this != Instance)
        {
            Debug.LogWarning("[BindingManager] Trying to create more than 1 Instance");
            // Only the component is destroyed, not its GameObject, so the first instance stays the
            // singleton.
            Destroy(this);
            return;
        }
        Instance = this;
        NativeToolkitBindingAndroid.Init(name);
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (OnKeyBackPressed != null)
                OnKeyBackPressed();
        }
    }

    public void OnDestroy()
    {
        if (this != Instance) return;

        Instance = null;
        NativeToolkitBindingAndroid.Dispose();
    }    

    public void ScanQRCode()
    {
        if (!NativeToolkitBindingAndroid.Initialized)
        {
            Debug.LogWarning("[BindingManager] Binding was not Initialized");
            // Initialization is retried but no scan is started, so a later call is needed to scan.
            NativeToolkitBindingAndroid.Init(Instance.name);
            return;
        }
        
        NativeToolkitBindingAndroid.ScanQRCode();
    }
    
    public void ScanQRCodeCallback(string result)
    {
        if (OnScanQRCodeCallback != null)
            OnScanQRCodeCallback(result);
    }
}
