/*
 * Drill tank whose charged release makes the tank dash forward instead of firing a projectile.
 * ContinueFire builds charge as in the other tanks but is ignored during a dash. On release,
 * FireStorageBullet spawns a drill bullet, ray-casts to shorten the dash before obstacles, and
 * enters the dash state. OnContinueFireUpdate then moves the tank between DushStart and DushEnd
 * until the dash time runs out, restores the default state and destroys the drill bullets.
 */
using UnityEngine;

public class CTankDrill : CTankBase {

	public GameObject objDrillBullet;
	public GameObject objStorageEffect;
	public Transform tranStoragePoint;

	protected float fCurStorageTime;
	protected GameObject objCurStorageEffect = null;

	public float fMinStorageTime = 0.8f;
	public float fPowStorageTime = 3.2f;
	public float fMaxStorageTime = 5.0f;
	public float fDushSpeed = 6f;
	protected bool bStorageEnable = true;
	private int DushDirection;
	private float fDushTime = 0f;
	private float fDushAllTime;
	private Vector3 DushStart = Vector3.zero;
	private Vector3 DushEnd = Vector3.zero;
	protected bool currStorageStage = false;

	protected int nStorageLev;

	protected override void OnContinueFireUpdate(){
		base.OnContinueFireUpdate();
		// The dash has two phases. While fDushTime is below zero (it starts at -0.1), the tank
		// eases toward the snapped start point, with the lerp factor falling from 1 toward 0. From
		// 0 to fDushAllTime it moves linearly from start to end.
		if (m_emState == EM_State.EM_State_Dush) {
			fDushTime += Time.deltaTime;
			if (fDushTime > fDushAllTime) {
				transform.position = DushEnd;
				m_emState = EM_State.EM_State_Default;

				// Ending the dash destroys every drill bullet in m_listBullets, so the drill lasts
				// only as long as the dash.
				for (int n = 0; n < m_listBullets.Count; n++) {
					CBulletDrill bulletDrill = m_listBullets [n] as CBulletDrill;
					if (bulletDrill != null) {
						bulletDrill.Destory ();
					}
				}
			} else if (fDushTime < 0) {
				transform.position = Vector3.Lerp (transform.position, DushStart, fDushTime / (-0.1f));
			} else {
				transform.position = Vector3.Lerp (DushStart, DushEnd, fDushTime / fDushAllTime);
			}
			var myLocalAngle = Vector3.zero;
			// This faces the dash direction: direction n gives a Y angle of n*90, so direction 3
			// gives 270.
			myLocalAngle.y = (myLocalAngle.y + DushDirection * (90)) % 360;
			transform.localRotation = Quaternion.Euler (myLocalAngle);
		}
	}

	public void SetStorageStage(bool bShow){
		if (currStorageStage != bShow) {
			currStorageStage = bShow;
		}

		if (m_pStorageBar != null) {
			NGUITools.SetActive (m_pStorageBar.gameObject, bShow);
		}
	}

	public override void ContinueFire(){
		if (!bStorageEnable || m_emState == EM_State.EM_State_Dush)
			return;
		
		fCurStorageTime += Time.deltaTime;
		if (fCurStorageTime >= fMinStorageTime && objCurStorageEffect == null && objStorageEffect){
			SetStorageStage(true);
			CreateStorage();
		}
		
		if (fCurStorageTime >= fMinStorageTime){
			SetStorageBarValue((fCurStorageTime-fMinStorageTime)/(fPowStorageTime-fMinStorageTime));
		}
		if (fCurStorageTime >= fMaxStorageTime){
			bStorageEnable = false;
			fCurStorageTime = 0;
			ClearStorage();
			SetStorageStage(false);
		}
	}

	public override void OverContinueFire(){
		if (fCurStorageTime > fMinStorageTime){
			FireStorageBullet();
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
		nStorageLev = (int)((fCurStorageTime - fMinStorageTime) / fSectionTime);
		nStorageLev = Mathf.Max(1, nStorageLev);
		nStorageLev = Mathf.Min(3, nStorageLev);
		if (objDrillBullet == null){
			return;
		}
		//dush
		DushDirection = m_nDirection;
		Vector3 vNormalDir = Constants.GetDirectionByInt(DushDirection);
		// The drill bullet keeps its prefab transform, gets the storage point as transfParent, and
		// is given level 0.
		GameObject objBullet = Instantiate(objDrillBullet) as GameObject;
		CBulletDrill drill = objBullet.GetComponent<CBulletDrill>();
		drill.transfParent = tranStoragePoint;
		drill.m_nDirection = DushDirection;
		drill.m_emBulletType = (CBullet.EM_BulletType)m_emType;
		drill.m_nLevel = 0;
		drill.m_pTank = this;

		int nDamage = m_nAtk;
		drill.m_nDamage = nDamage + (m_fPowerUpTime > 0f? nDamage : 0);
		drill.m_nDamage += m_nSkillDamageAdt;
		float fAcr = 0.0f; 
		// The bonus starts at level 2: level 1 adds nothing and level 3 adds 40%, so 100 damage
		// becomes 140.
		fAcr += 0.2f * (nStorageLev - 1);
		drill.m_nDamage += (int)(fAcr * drill.m_nDamage);

		m_listBullets.Add(drill);

		//target dushpoint
		float fRetLength = 3 + nStorageLev;
		
		// The dash length starts at 3 plus the level, which is 4 to 6 units. The ray against the
		// Ground and Border layers reaches 0.5 further than that.
		LayerMask mask = (1<<LayerMask.NameToLayer("Ground"))|(1<<LayerMask.NameToLayer("Border"));
		DushStart = transform.position;
		// For even directions the hit distance is measured along x, so z is rounded to the grid;
		// for odd directions x is rounded instead.
		if (m_nDirection % 2 == 0) {
			DushStart.z = Mathf.RoundToInt(DushStart.z);
		} else {
			DushStart.x = Mathf.RoundToInt(DushStart.x);
		}
		RaycastHit[]  hits = Physics.RaycastAll(DushStart + Vector3.up*0.4f, vNormalDir, fRetLength + 0.5f, mask);

		if (hits != null) {
			for (int i = 0; i < hits.Length; i++) {
				// Each hit that TerrainCheck rejects caps the dash one unit short of the hit
				// object along the travel axis. For example, an object 3.0 units away limits a
				// level-2 dash from 5 to 2.0.
				if (!TerrainCheck(hits [i])) {
					Vector3 vPos = hits [i].transform.position - DushStart;
					float fLength = (m_nDirection % 2 == 0 ? 
						Mathf.Abs (vPos.x)-1f : Mathf.Abs (vPos.z)-1f);
					fRetLength = Mathf.Min (fRetLength, fLength);
				}
					
			}
		}
		
		DushEnd = DushStart + vNormalDir * fRetLength;
		fDushTime = -0.1f;
		// Dash speed rises 20% per level above 1. For example, a level-3 dash of 6 units at
		// fDushSpeed 6 takes 6/8.4 ≈ 0.71s, after the 0.1s lead-in from fDushTime = -0.1.
		fDushAllTime = fRetLength/(fDushSpeed + fDushSpeed *0.2f*(nStorageLev-1)); 
		m_emState = EM_State.EM_State_Dush;
		SetStorageStage(false);
	}

	public override void Dead(bool real=false){
		base.Dead(real);
	}

	private void CreateStorage() {
		objCurStorageEffect = Instantiate(objStorageEffect, tranStoragePoint.position, tranStoragePoint.rotation) as GameObject;
		objCurStorageEffect.transform.parent = tranStoragePoint;
	}
	private void ClearStorage(){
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
		// The cooldown is zeroed before the state check, so a shot skipped in a non-default state,
		// such as mid-dash, still restarts it.
		m_fAtkCD = 0;
		
		if (m_emState != EM_State.EM_State_Default)
			return;
		
		Vector3 vNormalDir = Constants.GetDirectionByInt(m_nDirection);
		GameObject objBullet = null;
		if (m_emType == EM_TankType.EM_TankType_Self)
			objBullet = Instantiate(m_objBullet, transform.position + vNormalDir * 0.1f + Vector3.up * 0.5f,
			                       Quaternion.identity) as GameObject;
		else
			objBullet = Instantiate(m_objEnemyBullet, transform.position + vNormalDir * 0.1f + Vector3.up * 0.5f,
			                       Quaternion.identity) as GameObject;
		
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
