/*
 * Lazily created singleton that spawns one-shot UI effect prefabs from Resources: each Create
 * method loads its prefab, instantiates a copy and places it on the given transform. Destroy only
 * drops the cached instance, so the next Instance access builds a new one; the spawned effects are
 * not kept or tracked here.
 */
using UnityEngine;

public class CEffectMgr{
    private static CEffectMgr m_Instance = null;
    public static CEffectMgr Instance
    {
        get
        {
            if(m_Instance == null)
            {
                m_Instance = new CEffectMgr();
            }
            return m_Instance;
        }
    }
    public static void Destroy()
    {
        m_Instance = null;
    }

    public void CreateClickEff(Transform tran, bool bRoot = true)
    {
        GameObject original =  Resources.Load("Effects/UI/Eff_Click") as GameObject;
        GameObject eff = Object.Instantiate(original) as GameObject;
        // With bRoot the effect becomes a child sitting at the parent's origin and follows it
        // afterwards; otherwise it only copies the world position once and stays a root object.
        if (bRoot)
        {
            eff.transform.parent = tran;
            eff.transform.localPosition = Vector3.zero;
        }
        else
        {
            eff.transform.position = tran.position;
        }
    }

    public void CreateTankUnLock(Transform tran)
    {
        GameObject original = Resources.Load("Effects/UI/Eff_TankUnlock") as GameObject;
        GameObject eff = Object.Instantiate(original) as GameObject;
        eff.transform.parent = tran;
        eff.transform.localPosition = Vector3.zero;
    }

    public void CreateEquipLvUp(Transform tran, bool bRoot = true)
    {
        GameObject original = Resources.Load("Effects/UI/Eff_EquipLvUp") as GameObject;
        GameObject eff = Object.Instantiate(original) as GameObject;
        if (bRoot)
        {
            eff.transform.parent = tran;
            eff.transform.localPosition = Vector3.zero;
        }
        else
        {
            eff.transform.position = tran.position;
        }
    }
}
