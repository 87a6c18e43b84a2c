/*
 * Empty data object passed to ControlPanelUI.DataBind, matching its declared data type.
 */
using DG.Tweening;
using UnityEngine;

public class ControlPanelUIData
{

}
