/*
 * Fires battle effects and combo sound sequences on demand for testing. Each effect wrapper picks
 * a buff, attribute or game-effect value, asks GameFactory for a GameObject and plays its
 * EffectController at once. Combo methods start one coroutine per sound, each waiting a multiple
 * of comboInterval before playing through SoundManager, so the sounds land in order without
 * blocking the frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectTestViewController : MonoBehaviour {

	//アイテム効果音
	public AudioClip[] comboSE;
	public AudioClip attackSE;
	public AudioClip comboAttackSE;
	/// <summary>
	/// Gap in seconds between combo steps; step i plays at i times this, so with 0.3 step i = 3
	/// sounds at 0.9 s.
	/// </summary>
	float comboInterval = 0.3f;

	// Use this for initialization
	void Start () {
   
	}
	
	// Update is called once per frame
	void Update () {
	}
    
    /// ---------------------
    //HOT系状態変化_イニシャル
    void Heal1()
    {
        PlayA(BuffType.RegeneA);
    }

    //HOT系状態変化_ターン経過
    void Heal2()
    {
        PlayB(BuffType.RegeneA);
    }

    //麻痺系状態変化_イニシャル
    void Paralyze1()
    {
        PlayA(BuffType.Paralysis);
    }

    //麻痺系状態変化_ターン経過
    void Paralyze2()
    {
        PlayB(BuffType.Paralysis);
    }

    //毒状態変化_イニシャル
    void Poison1()
    {
        PlayA(BuffType.Poison);
    }

    //毒状態変化_ターン経過
    void Poison2()
    {
        PlayB(BuffType.Poison);
    }

    //攻撃クリティカル状態変化
    void Critical()
    {		
		//状態異常_シーケンス
		PlayE(GameEffect.Critical);
    }
	
	
	
	
	
    
    /// ---------------------------------------
	//アイテム消滅効果
	void PlayA(BuffType type)
	{
		
		GameObject obj;
		
		//状態異常_シーケンス
		obj = GameFactory.Instance.CreateBuffEffect( type );
		// The created object must carry an EffectController; PlayA, PlayB, PlayE, PlayAtk and
		// PlaySkillAtk differ only in the factory call.
		EffectController ec = obj.GetComponent<EffectController>();
		ec.Play();
	}
	
    //アイテム消滅効果
    void PlayB(BuffType type)
    {
		GameObject obj;
		
		//状態異常_シーケンス
		obj = GameFactory.Instance.CreateBuffTurnEffect( type );
		EffectController ec = obj.GetComponent<EffectController>();
		ec.Play();
    }

	//消滅アイテム取得効果
	void PlayE(GameEffect type)
    {
		GameObject obj;
		
		//状態異常_シーケンス
		obj = GameFactory.Instance.CreateEffect( type );
		EffectController ec = obj.GetComponent<EffectController>();
		ec.Play();
	}
	
    //ビッグコンボ演出(4)
    void PlayCombo4()
    {
        // Reads comboSE[0] to comboSE[3], so the array needs at least four clips; the attack sound
        // follows one interval later, at 4 × 0.3 = 1.2 s.
        for (int i = 0; i < 4; i++)
        {
            StartCoroutine(PlayComboSound(comboSE[i], i * comboInterval));
        }
        StartCoroutine(PlayComboSound(attackSE, 4 * comboInterval));
    }

    //ビッグコンボ演出(8)
    void PlayCombo8()
    {
        for (int i = 0; i < 8; i++)
        {
            StartCoroutine(PlayComboSound(comboSE[i], i * comboInterval));
        }
        // Needs eight comboSE entries; after steps at 0 to 2.1 s, the attack and combo-attack
        // clips both start at 2.4 s and overlap.
        StartCoroutine(PlayComboSound(attackSE, 8 * comboInterval));
        StartCoroutine(PlayComboSound(comboAttackSE, 8 * comboInterval));
    }

    //ビッグコンボ演出(4)
    void PlayCombo4Pich()
    {
        for (int i = 0; i < 4; i++)
        {
            // Hands the step index to SoundManager.PlayCombo instead of a comboSE clip, so this
            // variant reads no comboSE entries.
            StartCoroutine(PlayComboSound(i, i * comboInterval));
        }
        StartCoroutine(PlayComboSound(attackSE, 4 * comboInterval));
    }

    //ビッグコンボ演出(8)
    void PlayCombo8Pich()
    {
        for (int i = 0; i < 8; i++)
        {
            StartCoroutine(PlayComboSound(i, i * comboInterval));
        }
        StartCoroutine(PlayComboSound(attackSE, 8 * comboInterval));
        StartCoroutine(PlayComboSound(comboAttackSE, 8 * comboInterval));
    }

    /// <summary>
    /// All combo coroutines start in the same frame, so each delay counts from that call, not from
    /// the previous sound.
    /// </summary>
    IEnumerator PlayComboSound(AudioClip audio, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        SoundManager.Instance.PlayOneShot(audio);
    }

    IEnumerator PlayComboSound(int cnt, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        SoundManager.Instance.PlayCombo(cnt);
    }

    void Atk01()
	{
		PlayAtk(GameUtility.Attr.Fire);
    }
	
	void Atk02()
	{
		PlayAtk(GameUtility.Attr.Water);
	}
	
	void Atk03()
	{
		PlayAtk(GameUtility.Attr.Wood);
	}
	
	void Atk04()
	{
		PlayAtk(GameUtility.Attr.Holy);
	}
	
	void Atk05()
	{
		PlayAtk(GameUtility.Attr.Dark);
	}
	
    void PlayAtk(GameUtility.Attr attr)
	{
        // Attack effects are always created with GameUtility.Dir.Left here.
        var go = GameFactory.Instance.CreateAtkEffect(attr, GameUtility.Dir.Left);
		var ec = go.GetComponent<EffectController>();
		ec.Play();  
	}
	
	void SkillAtk01()
	{
		PlaySkillAtk(GameUtility.Attr.Fire);
	}
	
	void SkillAtk02()
	{
		PlaySkillAtk(GameUtility.Attr.Water);
	}
	
	void SkillAtk03()
	{
		PlaySkillAtk(GameUtility.Attr.Wood);
	}
	
	void SkillAtk04()
	{
		PlaySkillAtk(GameUtility.Attr.Holy);
	}
	
	void SkillAtk05()
	{
		PlaySkillAtk(GameUtility.Attr.Dark);
	}
	
	void PlaySkillAtk(GameUtility.Attr attr)
	{
		var go = GameFactory.Instance.CreateSkillAtkEffect(attr);
		var ec = go.GetComponent<EffectController>();
		ec.Play(); 
    }
}
