using Assets.Code;
using UnityEngine;

/// <summary>
/// Shows the ultimate ability's icon. The ultimate turns it on when it is applied to the player's
/// fish; it hides itself while there is no player fish with an ultimate.
/// </summary>
public class MyUltimate : MonoBehaviour
{
    public Code.Core.Client.UI.Scripts.Icon icon;

    public static MyUltimate Instance;
    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        if (PlayerController.Instance != null)
        {
            var liv = PlayerController.Instance.CurrentLivingEntity;

            if (liv != null && liv.Ultimate != null)
                icon.Texture = liv.Ultimate.Icon;
        }
    }

    void Update()
    {
        if (PlayerController.Instance == null || PlayerController.Instance.CurrentLivingEntity == null || PlayerController.Instance.CurrentLivingEntity.Ultimate == null)
        {
            gameObject.SetActive(false);
        }
    }
}
