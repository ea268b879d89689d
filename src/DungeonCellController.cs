/*
 * Shows one dungeon entry in a list. Build fills in the animated icon, the name and a NEW or clear
 * marker from the model, and every frame SetTextInfo rewrites the remaining-time texts for the
 * dungeon's open period and for any bonus. When both the period panel and the bonus panel are on,
 * EventAndTime flips between them about its x axis on a cycle held in static fields, so every cell
 * on screen turns in step. The flg guard lets only the first cell updated in a frame advance the
 * shared timer, and LateUpdate clears it for the next frame.
 */
using UnityEngine;
using System;

public class DungeonCellController : MonoBehaviour
{
    /// <summary>
    /// The id comes from the model set in Build, and Update reaches it through SetTextInfo, so
    /// Build must run before the first Update.
    /// </summary>
    public int Id { get { return model.id; } }
    DungeonMasterModel model;
    // オブジェクト
    public GameObject DungeonIcon;
    public GameObject PopIcon;
    public GameObject newText;
    public GameObject DungeonText;
    // Controller
    tk2dAnimatedSprite mDungeonIcon;
    tk2dSprite mPopIcon;
    tk2dTextMesh mDungeonText;


    // EventAndTime
    public GameObject EventAndTime;

    // Between
    public GameObject betweenObj;
    public GameObject betweenTitleObj;
    tk2dTextMesh betweenTitle;
    public GameObject betweenTimeObj;
    tk2dTextMesh betweenTime;

    // EventBonus
    public GameObject eventObj;
    public GameObject eventTitleObj;
    tk2dTextMesh eventTitle;
    public GameObject eventTimeObj;
    tk2dTextMesh eventTime;

    bool isBetweenEventAnimation = false;
    /// <summary>
    /// Durations in seconds, indexed by the State value: 2.0 s pauses for IntervalA and IntervalB
    /// and 0.3 s turns for RoleA and RoleB, so one full cycle takes 4.6 s.
    /// </summary>
    static readonly float[] stateTime = { 2.0f,  0.3f, 2.0f,0.3f,  };
    static float animationTimer = 0;
    /// <summary>
    /// The first cell whose Update advances the cycle in a frame sets this, and LateUpdate clears
    /// it, so the other cells in that frame only apply the shared roleX.
    /// </summary>
    static bool flg = false;
    static State state = State.IntervalA;
    static float roleX = 0;

    //====================================================================================
    // Function
    //====================================================================================
    void OnDisable()
    {
        // The icon sprite is only created in Build, so it can still be null here.
        if(mDungeonIcon != null)
        {
            mDungeonIcon.Stop();
        }
    }

    void OnEnable()
    {
        if(mDungeonIcon != null)
        {
            mDungeonIcon.Play();
        }
        // Enabling any cell restarts the timer that all cells share, so the current phase starts
        // over.
        animationTimer = 0f;
    }

    void Update()
    {
        SetTextInfo();
        // With one panel or none showing, SetTextInfo has already fixed the rotation, so the cycle
        // is skipped.
        if(!isBetweenEventAnimation)return;
        if(!flg)
        {
            animationTimer += Time.deltaTime;
            float time = stateTime[(int)state];
            // A finished pause starts the next turn; returning here leaves flg unset and applies
            // no rotation in this frame.
            if(state == State.IntervalA && animationTimer > time)
            {
                animationTimer = 0;
                state = State.RoleA;
                return;

            }
            else if(state == State.IntervalB && animationTimer > time)
            {
                animationTimer = 0;
                state = State.RoleB;
                return;
            }
            
            if(state == State.RoleA)
            {
                if(animationTimer < time)
                {
                    // SmoothStep eases the angle: 0.15 s into the 0.3 s turn gives t = 0.5 and
                    // roleX = -90.
                    roleX = Mathf.SmoothStep(0, -180, animationTimer / time);
                }
                else
                {
                    roleX = -180;
                    animationTimer = 0;
                    state = State.IntervalB;
                    return;
                }
            }
            if(state == State.RoleB)
            {
                if(animationTimer < time)
                {
                    roleX = Mathf.SmoothStep(-180, -360, animationTimer / time);
                }
                else
                {
                    // -360 is the same orientation as 0, so snapping to 0 lets the next RoleA
                    // start again from 0.
                    roleX = 0;
                    animationTimer = 0;
                    state = State.IntervalA;
                    return;
                }
            }
            flg = true;
        }
	    // Every cell applies the shared angle, whether or not it advanced the timer this frame.
	    EventAndTime.transform.localRotation = Quaternion.Euler(new Vector3(roleX,0,0));
    }

    void LateUpdate()
    {
        flg = false;
    }

    void Awake()
    {
        mPopIcon = PopIcon.GetComponent<tk2dSprite>();
        mDungeonText = DungeonText.GetComponent<tk2dTextMesh>();

        betweenTitle = betweenTitleObj.GetComponent<tk2dTextMesh>();
        betweenTime = betweenTimeObj.GetComponent<tk2dTextMesh>();
        eventTitle = eventTitleObj.GetComponent<tk2dTextMesh>();
        eventTime = eventTimeObj.GetComponent<tk2dTextMesh>();

        // Both markers start hidden, and Build decides which one, if any, shows.
        newText.SetActive(false);
        PopIcon.SetActive(false);
    }

    public void Build(DungeonMasterModel model)
    {
        this.model = model;

        if (mDungeonIcon == null)
        {
            // The animated sprite is added only once and is reused when Build is called again with
            // another model.
            mDungeonIcon = DungeonIcon.AddComponent<tk2dAnimatedSprite>();
        }
        mDungeonIcon.anim = CommonFactory.Instance.GetStageIconAnimation(model.sId);
        // The clip name is "st" followed by ParseSId padded to three digits, so 7 gives "st007".
        mDungeonIcon.clipId = mDungeonIcon.GetClipIdByName(string.Format("st{0:D3}", model.ParseSId));
        mDungeonIcon.Play();
        mDungeonText.text = model.name;
        mDungeonText.Commit();
        // "NEW"と"Cle!!"はどちらか一つ
        if(UserManager.Instance.IsNewDungeon(model.id))
        {
            // A dungeon that is both new and cleared shows only NEW, because the new check comes
            // first.
            newText.SetActive(true);
            PopIcon.SetActive(false);
        }
        else if(UserManager.Instance.IsClearDungeon(model.id))
        {
            newText.SetActive(false);
            PopIcon.SetActive(true);
            mPopIcon.spriteId = mPopIcon.GetSpriteIdByName("mhd_f_cle");
        }
        else
        {
            PopIcon.SetActive(false);
            newText.SetActive(false);
        }
    }

    public void SetTutorial()
    {
        // チュートリアルは"NEW"は非表示にしておく
        newText.SetActive(false);
    }

    void SetTextInfo()
    {
        bool flag = false;
        DateTime now = WWWManager.Instance.Now;
        // Only ids above 1100000 get the period panel; for all other ids flag stays false and the
        // panel is hidden.
        if(Id > 1100000)
        {
            if(model.Guerrilla)
            {
                // Guerrilla dungeons count down to the end time that GameUtility derives from
                // dwDay.
                DateTime date = GameUtility.GetGuerrillaEndTime(model.dwDay);
                SetBetween(now, date);
                flag = true;
            }
            else if(model.dwDay == 0)
            {
                DateTime endAt = model.EndAt;
                // An end year at or past GameUtility.LimitYear leaves flag false, so the period
                // panel stays hidden.
                if(endAt.Year >= GameUtility.LimitYear)
                {
                    // 無制限
                }
                else
                {
                    SetBetween(now, endAt);
                    flag = true;
                }
            }
            else
            {
                // WeekDayで指定している場合はbetweenの情報を毎回更新する形にした(差分を出すだけだが)
                if(GameUtility.IsTargetWeek(model.dwDay))
                {
                    // On a target weekday the countdown runs to the next 0:00, so at 22:15 it
                    // shows 1 hour. On other days, now to now gives a zero span, which shows as 0
                    // minutes.
                    DateTime nextDate = GetNextDate(now);
                    SetBetween(now, nextDate);
                }
                else
                {
                    SetBetween(now, now);
                }
                flag = true;
            }
        }
        betweenObj.SetActive(flag);

        bool eventFlag = false;
        // A bonus with dwDay 0 shows only while now lies strictly between BeginAt and EndAt; a
        // bonus with dwDay set shows only on its target weekday and counts to the next 0:00.
        BonusModel bonus = MasterManager.Instance.GetBonus(Id, now);
        if(bonus != null)
        {
            if(bonus.dwDay == 0)
            {
                if(bonus.BeginAt < now && bonus.EndAt > now)
                {
                    SetEvent(bonus, now, bonus.EndAt);
                    eventFlag = true;
                }
            }
            else
            {
                // WeekDayで指定している場合はbetweenの情報を毎回更新する形にした(差分を出すだけだが)
                if(GameUtility.IsTargetWeek(bonus.dwDay))
                {
                    DateTime nextDate = GetNextDate(now);
                    SetEvent(bonus, now, nextDate);
                    eventFlag = true;
                }
            }
        }
        eventObj.SetActive(eventFlag);

        // Q.なぜアニメーションさせないかというと？
        // A.アニメーションが途中で設定が切り替わると把握しきれなくなるからです。同じクリップを利用しているためこの対応になります。
        if(!flag && eventFlag)
        {
            
            // With only the bonus panel on, the panel is turned to -180, the angle RoleA ends at;
            // with only the period panel on, it returns to 0. With neither on, the rotation is
            // left as it is.
            EventAndTime.transform.localRotation = Quaternion.Euler(new Vector3(-180,0,0));
        }
        else if(flag && !eventFlag)
        {
            EventAndTime.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        // 比較用変数
        isBetweenEventAnimation = flag && eventFlag;
    }

    /// <summary>
    /// 次の日の日付を取得
    /// ※DateTimeが変わった時間(日本時間AM4:00が好ましい)に直しておく
    /// </summary>
    /// <returns>次の日の日付</returns>
    DateTime GetNextDate(DateTime nowDate)
    {
        // Adding a day and dropping the time of day gives the coming midnight, so 23:30 gives the
        // 0:00 half an hour later.
        DateTime dt = nowDate.AddDays( 1 );
        return new DateTime ( dt.Year, dt.Month, dt.Day, 0, 0, 0 );// 時間は0:00を使っている
    }

    string GetBetween(DateTime nowDate,DateTime lastDate)
    {
        // Only the largest nonzero unit is shown: 1 day 5 hours uses the day format with 1, 0 days
        // 5 hours uses the hour format with 5, and anything under an hour uses minutes.
        TimeSpan span = lastDate - nowDate;
        int day = span.Days;
        int hour = span.Hours;
        int minute = span.Minutes;
        // For an end time already past, all parts are negative, so the day and hour branches fail
        // and the minute format shows 0.
        if(minute < 0)
        {
            minute = 0;// 表示的にまずいのでチェックを入れる
        }

        string time = null;
        if(day > 0)
        {
            time = string.Format(StringUtility.TIME_BETWEEN_DAY,day);
        }
        else if(hour > 0)
        {
            time = string.Format(StringUtility.TIME_BETWEEN_HOUR,hour);
        }
        else
        {
            time = string.Format(StringUtility.TIME_BETWEEN_MINUTE,minute);
        }
        return time;
    }

    void SetBetween(DateTime nowDate,DateTime lastDate)
    {
        string time = GetBetween(nowDate,lastDate);
        if(time != null)
        {
            betweenTime.text = time;
            betweenTime.Commit();
        }
    }

    void SetEvent(BonusModel bonus,DateTime nowDate,DateTime lastDate)
    {
        // ボーナスの内容
        string text = GameUtility.BonusNameFromType(bonus.type,bonus.arg);
        // Title and time are replaced only when not empty, so an empty bonus name leaves the
        // previous title showing.
        if(!string.IsNullOrEmpty(text))
        {
            eventTitle.text = text;
            eventTitle.Commit();
        }

        // ボーナス終了の残り時間
        string time = GetBetween(nowDate,lastDate);
        if(!string.IsNullOrEmpty(time))
        {
            eventTime.text = time;
            eventTime.Commit();
        }
    }

    /// <summary>
    /// The order must match stateTime, which is indexed by these values.
    /// </summary>
    enum State
    {
        IntervalA,
        RoleA,
        IntervalB,
        RoleB,
    }
}
