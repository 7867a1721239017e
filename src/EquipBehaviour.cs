using UnityEngine;

/// <summary>
/// The start: put on the character, it sets up Equip on the character's transform.
/// </summary>
public class EquipBehaviour : MonoBehaviour
{
    public Equip equip;

    void Start()
    {
        equip = new Equip(transform);
        equip.toStart();
    }
}
