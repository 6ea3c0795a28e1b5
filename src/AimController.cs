using UnityEngine;

// Aim line of a held gun, added by GunController.Awake. It runs from the shoot point along the holder's stick,
// asset.aimLength long, drawn with LevelSettings.aimSettings; GunController.SetAim turns it and the line on and off.
public class AimController : MonoBehaviour
{
    internal GunController gun;
    internal LineRenderer line;

    private void Awake()
    {
        AimSettings settings = GlobalController.instance.gameSettings.aimSettings;
        // A child of its own, so the line does not clash with a renderer on the gun.
        line = new GameObject("Aim").AddComponent<LineRenderer>();
        line.transform.SetParent(transform, false);
        line.positionCount = 2;
        line.startWidth = settings.width;
        line.endWidth = settings.width;
        line.material = settings.material;
        line.colorGradient = settings.color;
        line.enabled = false;
    }

    private void LateUpdate()
    {
        if (gun.gp == null)
            return;

        Vector3 direction = gun.gp.joystick.normalized;
        Vector3 start = gun.shootPoint.position + direction * GlobalController.instance.gameSettings.aimSettings.margin;
        line.SetPosition(0, start);
        line.SetPosition(1, start + direction * gun.asset.aimLength);
    }
}
