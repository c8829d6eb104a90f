/*
 * Shows a tank model inside a UI slot and turns horizontal swipes into tank bag paging.
 * SetTankInfo clears the old model and loads the prefab named in the tank table from Resources. It
 * disables the colliders and CTankBase so the model is only for display, and moves the model to
 * the root's layer for the UI camera. When the root has a CTankShow, it also hands over the shoot
 * point and effect and restarts it. A press records the touch position, and a release that has
 * moved far enough sideways pages the bag.
 */
using Assets.Common;
using UnityEngine;

public class CUITankSlot : MonoBehaviour
{
    public int nTankID;
    public Transform m_tranTankRoot;
    public Transform m_tranEffectRoot;
    public UILabel m_uiLabelName;
    public GameObject m_objBoxCollider;
    protected Vector3 vPressDownPos;
    protected Vector3 vPressUpPos;
    /// <summary>
    /// Minimum horizontal travel, in touch-position units, that counts as a swipe.
    /// </summary>
    protected float fDragMinLerp = 15;

    void Start()
    {
        if (m_objBoxCollider != null)
        {
            UIEventListener.Get(m_objBoxCollider.gameObject).onPress = OnPressSlot;
        }
    }

    public void ClearTank()
    {
        int nCount = m_tranTankRoot.childCount;
        // Walks the children from the last index down while destroying each one.
        for (int i = nCount - 1; i >= 0; i--)
            Destroy(m_tranTankRoot.GetChild(i).gameObject);
    }

    public void SetTankInfo(int nID,int nLev = 1)
    {
        ClearTank();
        nTankID = nID;
        CTBLInfo.ST_Tank pTank = CTBLInfo.Inst.GetTank(nID,nLev);
        // An unknown id or level leaves the slot empty, though nTankID still takes the new id.
        if (pTank == null)
            return;
        GameObject objTank = Instantiate(Resources.Load(pTank.strMaterial)) as GameObject;
        Collider[] aryColl = objTank.GetComponentsInChildren<Collider>();
        foreach (Collider pColl in aryColl)
        {
            pColl.enabled = false;
        }
        CTankBase pTankBase = objTank.GetComponent<CTankBase>();
        pTankBase.enabled = false;
        objTank.layer = m_tranTankRoot.gameObject.layer;
        // Layers aren't inherited, so every transform under the model is moved to the root's layer
        // too.
        Transform[] aryTrans = objTank.GetComponentsInChildren<Transform>();
        foreach (Transform pTrans in aryTrans)
        {
            pTrans.gameObject.layer = m_tranTankRoot.gameObject.layer;
        }
        objTank.transform.parent = m_tranTankRoot;
        objTank.transform.localPosition = Vector3.zero;
        objTank.transform.localScale = Vector3.one;
        objTank.transform.localRotation = Quaternion.identity;
        if (m_uiLabelName != null)
        {
            m_uiLabelName.text = pTank.strName;
        }
        CTankShow mTankShow = m_tranTankRoot.GetComponent<CTankShow>();
        if (mTankShow != null)
        {
            int nCount = objTank.transform.childCount;
            for (int i = 0; i < nCount; i++)
            {
                Transform pChild = objTank.transform.GetChild(i);
                // The first child named StoragePos is reparented under the root to act as the
                // shoot point. Since it stays under the root, the next ClearTank destroys it with
                // the model.
                if (pChild.name == "StoragePos")
                {
                    pChild.parent = m_tranTankRoot;
                    mTankShow.shootPoint = pChild;
                    break;
                }
            }
            mTankShow.goShootEff = pTankBase.m_objShootEff;
            mTankShow.SetTank(pTank);
            mTankShow.ReStart();
        }

    }

    public void ShowRoot(bool bOpen)
    {
        NGUITools.SetActive(m_objBoxCollider.gameObject, bOpen);
        NGUITools.SetActive(m_tranTankRoot.gameObject, bOpen);
    }


    #region 监听方法
    public void OnPressSlot(GameObject go, bool state)
    {
        if (state)
        {
            vPressDownPos = UICamera.currentTouch.pos;
        }
        else
        {
            vPressUpPos = UICamera.currentTouch.pos;
            float dltX = vPressUpPos.x - vPressDownPos.x;
            Debug.Log(dltX);
            // Touching down at x 100 and releasing at 120 gives 20, which is at least 15 and
            // counts as a swipe. Releasing at 90 gives -10, which is ignored.
            if (Mathf.Abs(dltX) >= fDragMinLerp)
            {
                CUITankBag pTankBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
                // A rightward swipe pages left, and a leftward swipe pages right.
                if (dltX > 0)
                {
                    pTankBag.OnClickLeft(null);
                }
                else
                {
                    pTankBag.OnClickRight(null);
                }
            }
        }
    }
    #endregion

}
