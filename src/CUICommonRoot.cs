/*
 * Holds a template object that panels clone to create list rows.
 */
using UnityEngine;

public class CUICommonRoot : MonoBehaviour
{
    public GameObject objTarget;
}
