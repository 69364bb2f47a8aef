using Unity.Netcode;

public class DesyncNetworkTransform : NetworkTransform
{
    /// <summary>
    /// Lets a non-owner's copy be placed by local code: it no longer blends toward the owner's
    /// synced pose.
    /// </summary>
    public void AllowDesync()
    {
        Interpolate = false;
    }
}
