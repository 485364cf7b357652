// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class cscr_IngameInterface : MonoBehaviour {
    public static cscr_IngameInterface Instance { get; private set; }
    public void Enable() { throw new System.NotImplementedException(); }
    public bool Placemode { get { throw new System.NotImplementedException(); } }
    public bool Dragging { get { throw new System.NotImplementedException(); } }
    public bool CanBePlaced { get { throw new System.NotImplementedException(); } }
    public void PlaceFloatingEquipment(bool preview) { throw new System.NotImplementedException(); }
    public void CancelFloatingEquipment() { throw new System.NotImplementedException(); }
    public bool boatMoved;
    public void DeactivateFreeTargetIndicator() { throw new System.NotImplementedException(); }
    public void PiratesCapturedTargetToolTip() { throw new System.NotImplementedException(); }
    public void PirateLeaderInWaterToolTip() { throw new System.NotImplementedException(); }
    public Mesh targetSlotHilightMesh; public Material targetSlotHilightMaterial; public XProgressBar targetMeter;
}
