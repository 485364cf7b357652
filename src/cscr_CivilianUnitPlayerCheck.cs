/*
 * Each physics step counts the chosen player units inside a detection area and writes the count to
 * the civilian unit, which uses it to stop its engine and sound its horn.
 */
using System.Linq;
using UnityEngine;

public class cscr_CivilianUnitPlayerCheck : MonoBehaviour
{
    public cscr_CivilianUnit civ_unit;                  //Unit with that script
    public Vector2 size;                                //Size of the detection area

    private void Start()
    {
        if (!civ_unit)
            Debug.LogError((string.Format("This {0} has no {1}!", GetType().Name, typeof(cscr_CivilianUnit).Name)), this);
    }

    private void FixedUpdate()
    {
        if (cscr_Armory.Instance.ChosenUnits == null) return;

        // Player positions are moved into this transform's local space before the size test, so
        // the area moves and turns with this object.
        civ_unit.int_playersInTheWay = cscr_Armory.Instance.ChosenUnits.Count(player => size.Contains(transform.InverseTransformPoint(player._transform.position)));
    }
}
