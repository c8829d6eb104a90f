/*
 * Cyclotron tank with the same hold-to-charge cycle as the beam tank, but full power comes at 2.0s
 * and the charged release spawns a fission cyclotron bullet. A short charge falls back to the
 * inherited Fire. The spawned bullet receives the charge level, the fission count and the damage.
 */
using UnityEngine;

public class CTankCyclotron : CTankBase {

	public GameObject objCyclotronBullet;
	public GameObject objStorageEffect;
	public int nFission;
	public Transform tranStoragePoint;

	protected float fCurStorageTime;
	protected GameObject objCurStorageEffect = null;

	public float fMinStorageTime = 0.8f;
	public float fPowStorageTime = 2.0f;
	public float fMaxStorageTime = 5.0f;
	protected bool bStorageEnable = true;
	protected int nCyclotronLev;

	protected override void OnContinueFireUpdate(){
		base.OnContinueFireUpdate();
	}

	public override void ContinueFire(){
		if (!bStorageEnable)
			return;
		
		fCurStorageTime += Time.deltaTime;
		if (fCurStorageTime >= fMinStorageTime && objCurStorageEffect == null && objStorageEffect){
			ShowStorageBar(true);
			objCurStorageEffect = Instantiate(objStorageEffect, tranStoragePoint.position, tranStoragePoint.rotation) as GameObject;
			StorageEffectColor sec = objCurStorageEffect.GetComponent<StorageEffectColor>();
			if (sec != null){
				sec.gradient = fPowStorageTime-fMinStorageTime;
			}
			objCurStorageEffect.transform.parent = tranStoragePoint;
		}
		
		if (fCurStorageTime >= fMinStorageTime){
			// The bar fills at 2.0s by default. For example, 1.6s gives (1.6-0.8)/1.2 ≈ 0.67.
			SetStorageBarValue((fCurStorageTime-fMinStorageTime)/(fPowStorageTime-fMinStorageTime));
		}
		if (fCurStorageTime >= fMaxStorageTime){
			bStorageEnable = false;
			fCurStorageTime = 0;
			ClearStorage();
			ShowStorageBar(false);
		}
	}

	public override void ForceContinueFire(){
		// A forced charge that is still pending is released before the new one starts.
		if (m_bForceStorage) {
			this.OverContinueFire ();
		}
		fCurStorageTime = fMinStorageTime;
		m_bForceStorage = true;
		m_fForceStorageTime = UnityEngine.Random.RandomRange (0f, this.fMaxStorageTime - this.fMinStorageTime);
	}

	public override void OverContinueFire(){
		if (fCurStorageTime > fMinStorageTime){
			FireStorageBullet();
			// Releasing a charged shot restarts the attack cooldown.
			m_fAtkCD = 0;
		}
		else {
			Fire();
		}
		fCurStorageTime = 0;
		ClearStorage();
		bStorageEnable = true;
	}
	
	protected virtual void FireStorageBullet(){

		float fSectionTime = (fPowStorageTime - fMinStorageTime) / 3.0f; 
		// Sections are 0.4s with the defaults. For example, 1.5s gives 0.7/0.4 = 1.75, which is
		// level 1, and 2.0s gives exactly level 3; any longer charge stays clamped at 3.
		nCyclotronLev = (int)((fCurStorageTime - fMinStorageTime) / fSectionTime);
		nCyclotronLev = Mathf.Max(1, nCyclotronLev);
		nCyclotronLev = Mathf.Min(3, nCyclotronLev);
		if (objCyclotronBullet == null){
			return;
		}
		Vector3 vNormalDir = Constants.GetDirectionByInt(m_nDirection);
		GameObject objBullet = Instantiate(objCyclotronBullet, this.transform.position + Vector3.up * 0.5f, Quaternion.LookRotation(vNormalDir)) as GameObject;
		CBulletFissionCyclotron bb = objBullet.GetComponent<CBulletFissionCyclotron>();
		bb.nCyclotronLev = nCyclotronLev;
		bb.nFission = nFission;
		// bMulti marks a fission count above 1.
		bb.bMulti = nFission > 1;
		bb.m_nDirection = m_nDirection;
		bb.m_emBulletType = (CBullet.EM_BulletType)m_emType;
		bb.m_nLevel = m_pTankInfo.nLevel;
		bb.m_pTank = this;

		int nDamage = m_nAtk;
		bb.m_nDamage = nDamage + (m_fPowerUpTime > 0f? nDamage : 0);
		bb.m_nDamage += m_nSkillDamageAdt;
		bb.m_fSpeed = m_pTankInfo.fAtkSpeed + (m_fPowerUpTime > 0f? m_pTankInfo.fAtkSpeed * 0.3f : 0f) + m_pTankInfo.fAtkSpeedAdt * (nLev-1) + 5f;
		float fAcr = 0.8f;
		// After the power-up doubling and skill bonus, charged damage is scaled to 80% whatever
		// the level, truncated to int. For example, 100 becomes 80.
		bb.m_nDamage = (int)(fAcr * bb.m_nDamage);
		m_listBullets.Add(bb);

		ShowStorageBar(false);
	}

	public override void Dead(bool real=false){
		ClearStorage();
		base.Dead(real);
	}

	void ClearStorage(){
		if (objCurStorageEffect != null){
			Destroy(objCurStorageEffect);
			objCurStorageEffect = null;
		}
	}

}
