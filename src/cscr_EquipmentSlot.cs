using UnityEngine;

public class cscr_EquipmentSlot : MonoBehaviour
{
    public WeightClass wc_weightClass = WeightClass.Heavy;

    public Texture2D tex2_icon;

    [SerializeField]
    private cscr_Equipment eqt_equipment;

    /// <summary>
    /// Contains the equipment to show in the preview, in case the player chooses to show it.
    /// </summary>
    [SerializeField, HideInInspector]
    public cscr_Equipment preview_equipment;

    public Matrix4x4 GetPreviewMatrix()
    {
        // Using the slot height as the phase offset keeps slots at different heights from pulsing
        // in step.
        var slotHeight = transform.position.y;
        float time = (Time.timeSinceLevelLoad * 2) + slotHeight;

        // The hologram scale swings between 0.9 and 1.1, and it spins 40° per second.
        float scale = 1.0f + 0.1f * Mathf.Sin(time);

        var translation = transform.position + new Vector3(0, 4.1f, 0);
        var rotation = transform.rotation * Quaternion.Euler(-90, time * 20.0f, 0);
        var scaleV = new Vector3(scale, scale, scale);
		
        return Matrix4x4.TRS(translation, rotation, scaleV);
    }

    public cscr_Equipment Equipment { get { return eqt_equipment; } }

    private static Shader TransparentShader;

    public int slotID { get; set; }

    private void Awake()
    {
        // The shader is stored in a static field, so every slot's Awake sets it again to the same
        // shader.
        TransparentShader = Shader.Find("Transparent/VertexLit with Z Seperate Opacity");
    }

    bool previewing = false;

    // The hologram's materials, one per mesh of preview_equipment, made when its preview starts.
    Material[] previewMaterials = new Material[0];

    /// <summary>
    /// Attaches new equipment. I'll put this to install/upgrade if yu want to have it in menu or interface
    /// </summary>
    /// <param name="equipment">Equipment to attach</param>
    /// <param name="unit"></param>
    /// <param name="fromUpgrade"> </param>
    /// <returns> returns the equipment that wes uninstalled </returns>
    public virtual cscr_Equipment SetEquipment(cscr_Equipment equipment, cscr_PlayerUnit unit, bool fromUpgrade)
    {
        // Equipment already in the slot is uninstalled first and returned; RemoveEquipment cleans up
        // turrets only, so a returned add-on is the caller's to deal with.
        var old = RemoveEquipment(fromUpgrade);
        if (equipment != null)
        {
            // The argument is treated as a prefab and a new copy is installed, so the caller's
            // object is never parented here.
            equipment = Instantiate(equipment) as cscr_Equipment;
			equipment.FirstBuy();
            equipment.ship = unit;
            // The ship's add-on bonuses (the searchlight's) come from the add-on installed last.
            if (equipment is cscr_Addon)
                unit.enabledAddon = (cscr_Addon)equipment;

            Transform trans = equipment.transform;
            trans.parent = transform;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;

            equipment.gameObject.SetActive(true);
            eqt_equipment = equipment;
        }
        return old;
    }

    /// <summary>
    /// Attaches intsance of a new equipment for previewing.
    /// </summary>
    /// <param name="equipment"></param>
    /// <param name="unit"></param>
    /// <param name="fromUpgrade"></param>
    /// <returns></returns>
    public virtual bool PreviewEquipment(cscr_Equipment equipment, cscr_PlayerUnit unit, bool fromUpgrade)
    {
        if (eqt_equipment != null)
        {
            return false;
        }
        if (equipment != null)
        {
            // Drawn with Graphics.DrawMesh, so the hologram only lasts this frame and has to be
            // requested again every frame.
            var slotMatrix = transform.localToWorldMatrix;
            //draw hologram
            var meshFilters = equipment.trf_modelContainer.GetComponentsInChildren<MeshFilter>(true);
            if (preview_equipment != equipment)
            {
                foreach (var old in previewMaterials) Destroy(old);
                previewMaterials = new Material[meshFilters.Length];
            }
            for (int q = 0; q < meshFilters.Length; ++q)
            {
                if (!meshFilters[q]) continue;
                if (!meshFilters[q].sharedMesh) continue;
                // Each mesh's material is made on the preview's first call and reused after.
                var material = previewMaterials[q];
                if (!material)
                {
                    material = previewMaterials[q] = new Material(TransparentShader);
                    material.SetFloat("_Opacity", 0.8f);
                    material.color = meshFilters[q].GetComponent<Renderer>().sharedMaterial.color;
                    material.mainTexture = meshFilters[q].GetComponent<Renderer>().sharedMaterial.mainTexture;
                }

                Graphics.DrawMesh(meshFilters[q].sharedMesh, slotMatrix * meshFilters[q].transform.localToWorldMatrix, material, equipment.gameObject.layer);
            }
            bool createTargeter = false;
            // The targeter is only looked up and created when the previewed equipment changes.
            if (preview_equipment != equipment)
            {
                createTargeter = true;
                if (!equipment.targeter)
                {
                    equipment.targeter = equipment.GetComponent<cscr_Targeter>();
                }
            }
            // The vertical offset cancels the slot's height, so the range lines are drawn at
            // height zero.
            cscr_RangeIndicator.Lines(slotMatrix * Matrix4x4.TRS(new Vector3(0, - transform.position.y,0), Quaternion.identity, Vector3.one), equipment, equipment.targeter ? equipment.targeter.angleOfSight : 0, 1, createTargeter);
            preview_equipment = equipment;
            previewing = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// If we are no longer previewing, we need to clear the equipment we were previewing.
    /// </summary>
    void LateUpdate()
    {
        // If PreviewEquipment was not called during this frame, the preview is dropped so the next
        // preview sets up its targeter again.
        if (preview_equipment != null && !previewing)
            preview_equipment = null;
        previewing = false;
    }

    /// <summary>
    /// detaches the equipment in this slot
    /// </summary>
    /// <returns></returns>
    public cscr_Equipment RemoveEquipment(bool fromUpgrade)
    {
        var equipment = eqt_equipment; //prepare to remove the equipment

        if (equipment)
        {
            var turret = equipment as cscr_Turret;
            if (turret)
            {
                // Only turrets are cleaned up here; other equipment is returned still attached and
                // the caller must deal with it.
                turret.CleanAndDestroy(fromUpgrade);
            }
            if (equipment.ship && equipment.ship.enabledAddon == equipment)
                equipment.ship.enabledAddon = null;

            eqt_equipment = null;
        }
        return equipment;
    }

    public void Select()
    {
        if (eqt_equipment)
        {
            eqt_equipment.Select();
        }
    }

    public void DeSelect()
    {
        if (eqt_equipment)
        {
            eqt_equipment.DeSelect();
        }
    }
}
