using UnityEngine;

/// <summary>
///     Defines the key used by the player property extension methods.
/// </summary>
public class PunPlayerProps : MonoBehaviour
{
    /// <summary>
    /// This must match the "FangDanYi" literal used in PropsExtensions.
    /// </summary>
    public const string FangDanYi = "FangDanYi";
}
