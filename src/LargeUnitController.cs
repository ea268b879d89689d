/*
 * Extends the base unit controller for large units whose skill and attack range can switch between
 * options loaded lazily from master data. ChangeAtkRange decides which option applies, writes its
 * index, variant and range into the model, and plays a form-change or return effect with a
 * message; Skill and IsUseLargeSkill then read that chosen option. OnSkill builds a skill
 * component by id, shows its name and range, and after a 1.6 s delay plays it and hands control
 * back through the stored callback. Animated Show runs five scale pulses followed by the skill
 * animation and the unit's name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SkillType = Skill.SkillType;

public sealed class LargeUnitController : UnitController
{
    static string TAG = "LUnitController";

    UnitMsgController msgCtl;
    private LUnitOptMasterModel optModel;
    public AudioClip returnSE;

    int showUpCount;
    readonly float showAnimTime = 0.3f;
    readonly float skillAnimTime = 2.0f;
    readonly int showUpCountMax = 5;

    public override float ShowDelayTime
    {
        get
        {
            // 5 pulses × 0.3 s + 2.0 s = 3.5 s, covering the pulses and the named skill animation.
            return (this.showUpCountMax * this.showAnimTime) + this.skillAnimTime;
        }
    }

    public override void Dispose()
    {
        base.Dispose();

        if (msgCtl != null)
        {
            msgCtl.Hide();
            msgCtl = null;
        }
    }

    #region オプションデータ
    public LUnitOptMasterModel OptModel
    {
        get
        {
            // Loaded on first use; a null result is fetched again on the next access.
            if (optModel == null) optModel = MasterManager.Instance.GetLUnitOpt(this.Id);
            return optModel;
        }
    }

    public override int Skill
    {
        get
        {
            // Without option data or a chosen option, the model's own skill applies.
            if (OptModel == null || model.OptIndex < 0) return model.Skill;
            return OptModel.data[model.OptIndex].Skill(model.OptSelectIndex);
        }
    }

    int Flg(int index)
    {
        // Out-of-range indices, including the -1 meaning no option, read as 0 here and in Prm1 and
        // Prob, and as null in Cmd.
        if (index >= OptModel.data.Length || index < 0)
        {
            return 0;
        }
        return OptModel.data[index].flg;
    }

    int Prm1(int index)
    {
        if (index >= OptModel.data.Length || index < 0)
        {
            return 0;
        }
        return OptModel.data[index].flgPrm1;
    }

    int Prob(int index, int selectIndex)
    {
        if (index >= OptModel.data.Length || index < 0)
        {
            return 0;
        }
        return OptModel.data[index].Prob(selectIndex);
    }

    string Cmd(int index, int selectIndex)
    {
        if (index >= OptModel.data.Length || index < 0)
        {
            return null;
        }
        return OptModel.data[index].Cmd(selectIndex);
    }
    #endregion

    public override bool IsUseLargeSkill()
    {
        if (this.model.OptIndex < 0) return false;

        // Units with the FORCE_LARGE status bit never roll.
        if ((this.Status & UnitStatus.FORCE_LARGE) > 0) return false;

        int random = Random.Range(0, 10000);
        // Probability is out of 10000: a value of 2500 passes for rolls 0 to 2499, a 25% chance.
        return random < Prob(this.model.OptIndex, this.model.OptSelectIndex);
    }

    public override void OnSkill(UnitHandler m)
    {
        // Skill id 0 completes at once with 0 and leaves usedSkill and skillFinish untouched.
        if (this.Skill == 0)
        {
            m(this, 0);
            return;
        }
        this.usedSkill = true;
        this.skillFinish = m;
        this.DoSkill(this.Skill);
    }

    void DoSkill(int id)
    {
        if (this.skillCtl != null)
        {
            Destroy(this.skillCtl);
        }
        SkillMasterModel skill = MasterManager.Instance.GetLargeSkill(id);
        this.skillCtl = (SkillController)this.gameObject.AddComponent(MasterManager.Instance.GetLargeSkillComponentName(skill.cid));
        if (this.skillCtl != null)
        {
            this.skillCtl.Build(skill);
            this.ShowSkillMessage();
            this.unitRoot.ShowSkillRange(this.Uid);
            // The 1.6 s gives the name message and the range display time before the skill plays.
            StartCoroutine(this.PlaySkillAfterDelay(1.6f));
        }
        else
        {
            // No component could be added, so the finish path runs straight away.
            this.PlaySkillCallBack();
        }
    }

    void ShowSkillMessage()
    {
        string name = this.skillCtl.Name;
        ShowMsg(name);
    }

    IEnumerator PlaySkillAfterDelay(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        this.unitRoot.HideSkillRange();
        this.skillCtl.Play(PlaySkillCallBack);
    }

    void PlaySkillCallBack()
    {
        if (this.skillFinish != null)
        {
            HideMsg();
            this.skillFinish(this, 0);
        }
    }

    public override void Show(bool animated)
    {
        base.Show(animated);

        if (animated)
        {
            this.unitSpriteAnimation.Stop();
            // Starts at half size; ShowAnimation grows it in pulses and restores full size at the
            // end.
            this.unitSpriteAnimation.gameObject.transform.localScale = Vector3.one * 0.5f;
            showUpCount = 0;
            this.showAnimationTime = showAnimTime;
            this.showAnimationTimer = 0;
            // isAnimation is used as a bit set: OR adds the show bit here, and ShowAnimation
            // clears it with XOR when the pulses end.
            this.isAnimation |= this.isShowAnimation;
        }
        else
        {
            this.unitSpriteAnimation.gameObject.transform.localScale = Vector3.one;
        }
    }

    protected override void ShowAnimation(float deltaTime)
    {
        if ((this.isAnimation & this.isShowAnimation) < 1) return;
        this.showAnimationTimer += deltaTime;
        if (this.showAnimationTimer < this.showAnimationTime)
        {
            float[] sizeF = new float[5] {
                0.5f,0.5f,0.5f,0.66f,0.83f
            };
            float[] sizeT = new float[5] {
                0.5f,0.5f,0.7f,0.9f,1.1f
            };
            
            // Sweeps 0 to 130 degrees, so the sine peaks at 1 near 0.21 s and ends at about 0.77
            // instead of returning to 0; pulse 4 thus goes from 0.83 up to 1.1 and finishes near
            // 1.04.
            float deg = 130f * this.showAnimationTimer / this.showAnimationTime;
            float rad = deg * Mathf.Deg2Rad;
            
            float t = Mathf.Sin(rad);
            // Each pulse takes its start and end sizes from the tables by pulse number, so the
            // unit grows stepwise across the five pulses.
            float scale = Mathf.Lerp(sizeF[showUpCount], sizeT[showUpCount], t);
            this.unitSpriteAnimation.gameObject.transform.localScale = Vector3.one * scale;
        }
        else
        {
            showUpCount++;
            if (showUpCount >= showUpCountMax)
            {
                this.unitSpriteAnimation.gameObject.transform.localScale = Vector3.one;
                
                // Plays the skill animation once, queues idle after it, and shows the unit name
                // for the 2.0 s skill animation time.
                this.unitSpriteAnimation.Play(this.model.SkillAnimName, null);
                this.unitSpriteAnimation.PushAnim(this.model.IdleAnimName);
                
                UnitMasterModel unit = MasterManager.Instance.GetUnit(this.model.Id);
                
                ShowMsg(unit.name, skillAnimTime);
                showUpCount = 0;
                
                this.showAnimationTimer = 0;
                this.isAnimation ^= this.isShowAnimation;
            }
            else
            {
                // Only the timer resets, so the next pulse starts with the next table entry.
                this.showAnimationTimer = 0;
            }
        }
    }

    public override bool ChangeAtkRange()
    {
        if (this.OptModel == null) return false;
        
        #region オプションフラグ
        // Indexed by an option's flag value: 0 has no check, 2 HP percent, 3 total damage, 4 a
        // used player skill, 5 maximum combo received; flag 1 options are collected separately
        // below.
        ChkAtkRgeHandler[] hs = new ChkAtkRgeHandler[6]{
            null,
            new ChkAtkRgeHandler(this.ChkAtkRgeRandom),
            new ChkAtkRgeHandler(this.ChkAtkRgeHp),
            new ChkAtkRgeHandler(this.ChkAtkRgeTotalDmg),
            new ChkAtkRgeHandler(this.ChkAtkRgeUsedSkill),
            new ChkAtkRgeHandler(this.ChkAtkRgeMaxCombo)
        };
        #endregion
        
        int goalIndex = -1;
        List<int> randIndex = new List<int>();
        int oldIndex = this.model.OptIndex;
        int oldSelectIndex = this.model.OptSelectIndex;
        
        #region オプション判定
        // Non-random options are checked in data order, and the first whose check passes wins
        // before any random option is considered.
        for (int i = 0; i < this.OptModel.data.Length; i++)
        {
            int flg = Flg(i);
            if (flg == 1)
            {
                // ランダムは後攻判定する
                randIndex.Add(i);
            }
            else
            {
                ChkAtkRgeHandler hdl = hs[flg];
                if (hdl != null)
                {
                    int prm = Prm1(i);
                    if (hdl(prm))
                    {
                        goalIndex = i;
                        break;
                    }
                }
            }
        }
        
        if (goalIndex < 0)
        {
            // One roll of 0 to 99 is compared against running totals of the random options'
            // percentages: with 30 and 20, roll 35 misses the first (30) and hits the second (50);
            // roll 60 hits neither.
            int chk = Random.Range(0, 100);
            int table = 0;
            foreach (int i in randIndex)
            {
                // オプションフラグの確率は合計100%以下である必要がある
                table += Prm1(i);
                if (chk < table)
                {
                    goalIndex = i;
                    break;
                }
            }
        }
        #endregion
        
        #region 攻撃範囲変更
        if (goalIndex < 0)
        {
            // オプションフラグに該当しなかった場合、デフォルトに戻す
            this.model.RevertRge();
            this.model.OptIndex = -1;
        }
        else
        {
            this.model.OptIndex = goalIndex;
            // An option with a second command offers two variants picked with equal chance;
            // otherwise variant 0 is used.
            int selectIndex = string.IsNullOrEmpty(Cmd(goalIndex, 1)) ? 0 : Random.Range(0, 2);
            this.model.OptSelectIndex = selectIndex;
            this.model.SetRge(OptModel.data[goalIndex].MvRge(selectIndex));
        }
        
        // Effects and the true result follow only a change of option or variant; reselecting the
        // same pair returns false.
        if (this.model.OptIndex != oldIndex || this.model.OptSelectIndex != oldSelectIndex)
        {
            if (this.model.OptIndex < 0)
            {
                // 元に戻ったら
                ReturnForm();
            }
            else
            {
                // 攻撃範囲に変更された
                FormChange();
            }
            return true;
        }
        #endregion
        
        return false;
    }

    #region エフェクト
    void ReturnForm()
    {
        GameObject effect = GameFactory.Instance.CreateEffect(GameEffect.LargeUnitModeReturn);
        this.PlayEffect(effect, Vector3.zero, 0, layer1);
        if (this.showAttackArrow) SetAttackArrow();
    }
    
    void FormChange()
    {
        GameObject effect = GameFactory.Instance.CreateEffect(GameEffect.LargeUnitModeChange);
        this.PlayEffect(effect, Vector3.zero, 0, layer1);
        
        int index = this.model.OptIndex;
        string msg = null;
        if (index >= 0)
        {
            string m = Cmd(index, this.model.OptSelectIndex);
            if (!string.IsNullOrEmpty(m))
            {
                msg = m;
            }
        }
        // With an empty command the message is null and ShowMsg shows nothing.
        this.ShowMsg(msg, 1.6f);
        if (this.showAttackArrow) SetAttackArrow();
    }

    void ShowMsg(string msg, float delayTime = 0)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            GameObject obj = GameFactory.Instance.CreateUnitMsg(GameUtility.Size.Large);
            this.SetText(obj, new Vector3(0, -140, 0), 0, UnitController.layer5);
            msgCtl = obj.GetComponent<UnitMsgController>();
            msgCtl.Show(msg);
            // A zero delay leaves the message up until HideMsg runs, as PlaySkillCallBack and
            // Dispose do.
            if(!Mathf.Approximately(delayTime, 0)) Invoke("HideMsg", delayTime);
        }
    }

    void HideMsg()
    {
        if (msgCtl == null) return;
        msgCtl.Hide();
        msgCtl = null;
    }
    #endregion

    private delegate bool ChkAtkRgeHandler(int val);
    private bool ChkAtkRgeRandom(int val)
    {
        int random = Random.Range(0, 100);
        if (random < val) return true;
        return false;
    }

    private bool ChkAtkRgeHp(int val)
    {
        // The percentage is truncated: Hp 45 of 200 gives 22.5, kept as 22, which passes for val
        // 25.
        int per = (int)((float)this.Hp / (float)this.MaxHp * 100);
        if (per <= val) return true;
        return false;
    }

    private bool ChkAtkRgeTotalDmg(int val)
    {
        if (this.TotalDmg >= val) return true;
        return false;
    }

    private bool ChkAtkRgeUsedSkill(int val)
    {
        // Only enemy units check this, against skills the player has used, with val read as a
        // skill type.
        if (this.Stand == GameUtility.UnitStand.Enemy)
        {
            if (GamePlayManager.Instance.Player.IsUsedSkill((SkillType)val)) return true;
            else return false;
        }
        else return false;
    }

    private bool ChkAtkRgeMaxCombo(int val)
    {
        if (this.ReceiveMaxCombo >= val) return true;
        return false;
    }
}
