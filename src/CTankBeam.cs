/*
 * Beam tank that builds charge while fire is held, then releases either a normal shot or a charged
 * beam. ContinueFire runs once per frame while fire is held and adds Time.deltaTime. Past
 * fMinStorageTime it spawns a charge effect and fills the storage bar. At fMaxStorageTime it
 * cancels the charge. On release, OverContinueFire fires the beam if the charge passed the
 * minimum, otherwise it calls Fire, and then resets the charge state.
 */
using UnityEngine;

public class CTankBeam : CTankBase {

	public GameObject objBeamBullet;
	public GameObject objStorageEffect;
	public Transform tranStoragePoint;

	/// <summary>
	/// Seconds of charge built by ContinueFire. It is zeroed on release and on auto-cancel at
	/// fMaxStorageTime.
	/// </summary>
	protected float fCurStorageTime;
	protected GameObject objCurStorageEffect = null;

	public float fMinStorageTime = 0.8f;
	public float fPowStorageTime = 3.2f;
	public float fMaxStorageTime = 5.0f;
	protected bool bStorageEnable = true;
	protected int nBeamLev;

	protected override void OnContinueFireUpdate(){
		base.OnContinueFireUpdate();
	}

	public override void ContinueFire(){
		if (!bStorageEnable)
			return;
		
		fCurStorageTime += Time.deltaTime;
		// The null check on objCurStorageEffect makes the effect spawn once per charge. The
		// gradient is the span from minimum to full power, 2.4s with the defaults.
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
			// The bar fill is 0 at fMinStorageTime and 1 at fPowStorageTime, and it keeps rising
			// past 1 until the cancel. For example, 4.0s gives (4.0-0.8)/2.4 ≈ 1.33.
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
		// A forced charge that is still pending is released first, so its shot fires before the
		// new forced charge starts at the minimum.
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
		// With the defaults each level spans 0.8s. For example, 2.5s gives 1.7/0.8 = 2.125, which
		// truncates to level 2; the result is then clamped into 1..3.
		nBeamLev = (int)((fCurStorageTime - fMinStorageTime) / fSectionTime);
		nBeamLev = Mathf.Max(1, nBeamLev);
		nBeamLev = Mathf.Min(3, nBeamLev);
		if (objBeamBullet == null){
			return;
		}
		Vector3 vNormalDir = Constants.GetDirectionByInt(m_nDirection);
		GameObject objBullet = Instantiate(objBeamBullet, this.transform.position + Vector3.up * 0.5f, Quaternion.LookRotation(vNormalDir)) as GameObject;
		CBulletBeam bb = objBullet.GetComponent<CBulletBeam>();
		bb.m_nDirection = m_nDirection;
		bb.m_emBulletType = (CBullet.EM_BulletType)m_emType;
		bb.m_nLevel = nLev;
		bb.m_pTank = this;

		int nDamage = m_nAtk;
		bb.m_nDamage = nDamage + (m_fPowerUpTime > 0f? nDamage : 0);
		bb.m_nDamage += m_nSkillDamageAdt;
		float fAcr = 0.0f;
		// Each level adds 20% on top of the power-up doubling and the skill bonus, truncated to
		// int. For example, 100 damage at level 3 becomes 160.
		fAcr += 0.2f * nBeamLev;
		bb.m_nDamage += (int)(fAcr * bb.m_nDamage);

		
		// The last argument is 3, 4 or 5 for levels 1 to 3.
		bb.SetFrom(this.transform.position + vNormalDir * 0.6f + Vector3.up * 0.5f, vNormalDir, 3+(nBeamLev-1));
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

	public override void Fire() {
		if (!(BattleScene.Instance.IsStarted()))
		return;
		if (m_fAtkCD < m_fAtkSpeed / m_fBulletAdt)
			return;
		// The cooldown is zeroed before the state check, so a shot skipped in a non-default state
		// still restarts the cooldown.
		m_fAtkCD = 0;
		
		if (m_emState != EM_State.EM_State_Default)
			return;

		Vector3 vNormalDir = Constants.GetDirectionByInt(m_nDirection);
		GameObject objBullet = null;
		if(m_emType == EM_TankType.EM_TankType_Self)
			objBullet = Instantiate(m_objBullet, this.transform.position + vNormalDir * 0.1f + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
		else
			objBullet = Instantiate(m_objEnemyBullet, this.transform.position + vNormalDir * 0.1f + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
				
		Vector3 vEffPos = 
			this.transform.position + vNormalDir*0.5f + Vector3.up * 0.5f;
		if (m_objShootEff != null){
			GameObject objShootEffect = Instantiate(m_objShootEff, vEffPos, Quaternion.identity) as GameObject;
			objShootEffect.transform.parent = this.transform;
		}
		
		CBullet bullet = objBullet.GetComponent<CBullet>();
		bullet.m_nDirection = m_nDirection;
		bullet.m_emBulletType = (CBullet.EM_BulletType)m_emType;
		bullet.m_nLevel = m_pTankInfo.nLevel;
		bullet.m_pTank = this;

		int nDamage = m_nAtk;
		bullet.m_nDamage = nDamage + (m_fPowerUpTime > 0f? nDamage : 0);
		bullet.m_nDamage += m_nSkillDamageAdt;

		bullet.m_fSpeed = m_pTankInfo.fAtkSpeed + (m_fPowerUpTime > 0f? m_pTankInfo.fAtkSpeed * 0.3f : 0f) + m_pTankInfo.fAtkSpeedAdt * (nLev-1) + 5f;
		m_listBullets.Add(bullet);
	}
}
