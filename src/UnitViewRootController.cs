/*
 * Drives one side's row of unit views. At Start it binds each active unit slot to a GameUnitModel
 * and records the slots' rest positions. Each frame it applies pending show requests, runs the
 * repeating skill-ready blink across all views and plays the skill dialog slide. When a view
 * reports its skill ready, it locks input, stops the other views, opens the skill dialog and
 * slides the chosen view to slot 0's position while the others drop and fade. The dialog's
 * callbacks then reverse the slide. The dialogs are fetched and the input lookup is done only when
 * IsPlayer is true.
 */
using System;
using System.Collections;
using UnityEngine;

public class UnitViewRootController : GameMainSubController {
    private readonly string TAG = "UnitViewRootController";

    /// <summary>
    /// Found in Start by walking up the parent chain; it stays null on the enemy side, so lock
    /// calls there are skipped.
    /// </summary>
    private GameInputController input;
    public GameObject[] unitViewObjects;
    /// <summary>
    /// Compact, one entry per unit in slot order, unlike actives and defaultViewPosition, which are
    /// indexed by slot up to GameUtility.UNIT_MAX_NUM.
    /// </summary>
    private UnitViewController[] unitViews;
    private bool[] actives;
    private Vector3[] defaultViewPosition;

    public bool IsPlayer = true;
    
    private Hashtable unitViewTable = new Hashtable();
    				
	private SkillDialogViewController dialog;
	private LeaderSkillDialogViewController lskillDialog;

    private float skillWaiting01Timer = 0;
    private float skillWaiting02Timer = 0;
    private float skillWaitingIntervalTimer = 0;
    
    private bool skillWaiting02Starting = false;
    private bool skillWaitingAnimation = false;

    private float skillWaitingTime = 0.6f;
    private float skillWaitingInterval = 2;

    private bool isShowSkillDialogAnimation = false;
    private bool isHideSkillDialogAnimation = false;
    private readonly float skillDialogAnimationTime = 0.3f;
    private float skillDialogAnimationTimer = 0;
    /// <summary>
    /// Distance in local units that the views not chosen drop while the skill dialog is shown.
    /// </summary>
    private float otherMoveLengh = 162;
    private UnitViewController selectedUnitView = null;
    private Vector3 targetMoveVector;

    protected override void Awake() {
        base.Awake();
        
        if(IsPlayer) {
            dialog = gameObject.GetComponentInChildren<SkillDialogViewController>();
            dialog.gameObject.SetActive(false);

			lskillDialog = gameObject.GetComponentInChildren<LeaderSkillDialogViewController>();
            lskillDialog.Hide();
        }
    }

    protected override void Start() {
        base.Start();
        
        // The walk starts at this transform and stops at the first object carrying a
        // GameInputController, or at the top, where parent is null.
        if(IsPlayer && input == null) {
	        Transform parent = transform;
            while(parent && parent.GetComponent<GameInputController>() == null) {
                parent = parent.parent;
            }
            if(parent && parent.GetComponent<GameInputController>() != null) {
                input = parent.GetComponent<GameInputController>();
            }
        }

        // SetUnit must run before ShowAction, which reads actives and unitViews; a Show call made
        // before Start is applied here.
        SetUnit();
        
        ShowAction();
    }
    
    private void SetUnit() {
        // Marks which of the GameUtility.UNIT_MAX_NUM slots hold a unit, using each unit's Index.
        actives = new bool[GameUtility.UNIT_MAX_NUM];
        GameUnitModel[] units = IsPlayer ? GamePlayManager.Instance.Player.Units(0) : GamePlayManager.Instance.Enemy.Units(0);
        foreach(GameUnitModel unit in units) {
            actives[unit.Index] = true;
        }
                
        unitViews = new UnitViewController[units.Length];
        defaultViewPosition = new Vector3[GameUtility.UNIT_MAX_NUM];
        
        int current = 0;
        // Pairs the active slots, in ascending index, with units in array order: with units at
        // indexes 0, 2 and 3, slot 2 gets units[1] and slot 3 gets units[2].
        for(int i = 0; i < GameUtility.UNIT_MAX_NUM; i++) {
            if(!actives[i]) continue;

            GameObject view = unitViewObjects[i];
            
            UnitViewController unitView = view.GetComponent<UnitViewController>();
            unitView.Build(units[current], i, OnSkillReady, ShowLeaderSkill, HideLeaderSkill);
            
            unitViews[current] = unitView;
            unitViewTable[unitView.Uid] = unitView;
            
            defaultViewPosition[i] = view.transform.localPosition;
            current++;
        }
    }
    
    public void Continue() {
        foreach(UnitViewController unitView in unitViews) {
            unitView.Continue();
        }
    }
    
    int show;
    public void Show(bool animated) {
        if(dialog != null) {
            dialog.gameObject.SetActive(false);
        }
        // 1 means animated and 2 means immediate; 0 means nothing is pending, and ShowAction
        // resets the value to 0 after applying it.
        show = animated ? 1 : 2;
    }
    
    public delegate void UnitViewRootHandler();
    UnitViewRootHandler hideCallBack;
    public void Hide(bool animated, UnitViewRootHandler m) {
        hideCallBack = m;
        // Counts down once per unit-view hide callback; when it falls below 1, the root
        // deactivates and calls the stored callback.
        countingSemaphore = unitViews.Length;
        foreach(UnitViewController unitView in unitViews) {
            unitView.Hide(0.0f, animated, HideCallBack);
        }

        // Without animation the root hides and calls back at once, without waiting for the views.
        if(!animated) {
            gameObject.SetActive(false);
            hideCallBack();
        }
    }
    
    int countingSemaphore;
    private void HideCallBack(UnitViewController view) {
        
        if((--countingSemaphore) < 1) {
            gameObject.SetActive(false);
            if(hideCallBack != null) hideCallBack();
        }
    }
    
    private void Update() {
        float deltaTime = Time.deltaTime;

        ShowAction();
        
        SkillWaitingUpdate(deltaTime);

        ShowSkillDialogAnimation(deltaTime);
        HideSkillDialogAnimation(deltaTime);
    }

    private void ShowAction() {
        if(show == 0) return;
                
        for(int i = 0; i < GameUtility.UNIT_MAX_NUM; i++) {
            GameObject view = unitViewObjects[i];
            view.SetActive(actives[i]);
        }

        foreach(UnitViewController unitView in unitViews) {
            unitView.Show(show == 1);
        }
        
        show = 0;
    }

    private void SkillWaitingUpdate(float deltaTime) {
        // Two overlapping blinks run here. The bottom one lasts skillWaitingTime (0.6 s) and
        // follows 1 - sin(180° * t / 0.6), dipping to 0 at 0.3 s and returning to 1. The top one
        // starts once the bottom timer passes 0.3 s and follows the same curve. When the top one
        // completes, about 0.9 s in, both timers reset and the idle interval begins.
        if(skillWaitingAnimation) {
            float blinkTime01 = 1f;
            
            skillWaiting01Timer += deltaTime;
            
            if(!skillWaiting02Starting && skillWaiting01Timer > skillWaitingTime * 0.5f) {
                skillWaiting02Starting = true;
            }
            
            if(skillWaiting01Timer < skillWaitingTime) {
                blinkTime01 = 1f - Mathf.Sin(180f * skillWaiting01Timer / skillWaitingTime * Mathf.Deg2Rad);
            }

            foreach(UnitViewController unitView in unitViews) {
                unitView.SkillReadyBottomBlinkTime = blinkTime01;
            }
            
            if(skillWaiting02Starting) {
                float blinkTime02 = 1f;
                
                skillWaiting02Timer += deltaTime;

                if(skillWaiting02Timer < skillWaitingTime) {
                    blinkTime02 = 1f - Mathf.Sin(180f * skillWaiting02Timer / skillWaitingTime * Mathf.Deg2Rad);
                } else {
                    skillWaiting02Timer = 0;
                    skillWaiting01Timer = 0;
                    skillWaiting02Starting = false;
                    skillWaitingAnimation = false;
                }
                
                foreach(UnitViewController unitView in unitViews) {
                    unitView.SkillReadyTopBlinkTime = blinkTime02;
                }
            }
        } else {
            // Idle phase: after skillWaitingInterval (2 s) with no blink, the next cycle starts.
            skillWaitingIntervalTimer += deltaTime;
            
            if(skillWaitingIntervalTimer > skillWaitingInterval) {
                skillWaitingIntervalTimer = 0;
                skillWaitingAnimation = true;
            }
        }
    }

    private void ShowSkillDialogAnimation(float deltaTime) {
        if(!isShowSkillDialogAnimation) return;
        
        skillDialogAnimationTimer += deltaTime;
        if(skillDialogAnimationTimer < skillDialogAnimationTime) {
            // Ease-out progress from 0 to 1 as sin(90° * t / 0.3); at t = 0.15 it is sin 45°,
            // about 0.71, already past halfway.
            float time = Mathf.Sin(90f * skillDialogAnimationTimer / skillDialogAnimationTime * Mathf.Deg2Rad);
            float alpha = Mathf.Lerp(1, 0, time);
            
            foreach(UnitViewController unitView in unitViews) {
                if(unitView.ViewIndex == selectedUnitView.ViewIndex) {
                    // The chosen view moves from its own rest position toward slot 0's, because
                    // targetMoveVector is slot 0 minus its slot.
                    unitView.gameObject.transform.localPosition = defaultViewPosition[unitView.ViewIndex] + targetMoveVector * time;
                } else {
                    Vector3 pos = defaultViewPosition[unitView.ViewIndex];
                    unitView.gameObject.transform.localPosition = new Vector3(pos.x, pos.y - otherMoveLengh * time, pos.z);
                    unitView.SetAlpha(alpha);
                }
            }
        } else {
            foreach(UnitViewController unitView in unitViews) {
                if(unitView.ViewIndex == selectedUnitView.ViewIndex) {
                    // Sets the exact end state, since the last frame's progress is below 1.
                    unitView.gameObject.transform.localPosition = defaultViewPosition[0];
                } else {
                    Vector3 pos = defaultViewPosition[unitView.ViewIndex];
                    unitView.gameObject.transform.localPosition = new Vector3(pos.x, pos.y - otherMoveLengh, pos.z);
                    unitView.SetAlpha(0);
                }
            }
            
            isShowSkillDialogAnimation = false;
        }
    }

    private void HideSkillDialogAnimation(float deltaTime) {
        if(!isHideSkillDialogAnimation) return;
        
        skillDialogAnimationTimer += deltaTime;
        if(skillDialogAnimationTimer < skillDialogAnimationTime) {
            float time = Mathf.Sin(90f * skillDialogAnimationTimer / skillDialogAnimationTime * Mathf.Deg2Rad);
            float alpha = Mathf.Lerp(0, 1, time);
            
            foreach(UnitViewController unitView in unitViews) {
                if(unitView.ViewIndex == selectedUnitView.ViewIndex) {
                    // Reverse path: the chosen view starts at slot 0's position and, with
                    // targetMoveVector now its slot minus slot 0, ends at its own rest position;
                    // the others rise by otherMoveLengh and fade back in.
                    unitView.gameObject.transform.localPosition = defaultViewPosition[0] + targetMoveVector * time;
                } else {
                    Vector3 pos = defaultViewPosition[unitView.ViewIndex];
                    unitView.gameObject.transform.localPosition = new Vector3(pos.x, pos.y - otherMoveLengh + otherMoveLengh * time, pos.z);
                    unitView.SetAlpha(alpha);
                }
            }
        } else {
            foreach(UnitViewController unitView in unitViews) {
                if(unitView.ViewIndex == selectedUnitView.ViewIndex) {
                    unitView.gameObject.transform.localPosition = defaultViewPosition[selectedUnitView.ViewIndex];
                } else {
                    unitView.gameObject.transform.localPosition = defaultViewPosition[unitView.ViewIndex];
                    unitView.SetAlpha(1);
                }
                
                // Every view resumes play, including those stopped in OnSkillReady.
                unitView.StopToPlay();
            }
            
            // Only the SkillNo path unlocks here; after OnSkill or OnCancel this class leaves
            // input locked.
            if(input != null && hidInputOff) input.OffLock();
			
            isHideSkillDialogAnimation = false;
            
            selectedUnitView = null;
        }
    }

    public UnitViewController GetUnitView(int uid) {
        return (UnitViewController)unitViewTable[uid];
    }

    private void OnSkillReady(UnitViewController unitView) {
        // Locks input before the dialog opens; this class unlocks it only at the end of a SkillNo
        // hide.
        if(input != null) input.OnLock();

        foreach(UnitViewController unitView2 in unitViews) {
            if(unitView.Uid == unitView2.Uid) continue;
            unitView2.Stop();
        }

        targetMoveVector = defaultViewPosition[0] - defaultViewPosition[unitView.ViewIndex];
        
        selectedUnitView = unitView;
        // The second argument allows the skill only when the view is waiting with its skill and
        // the unit's Status lacks the Blind flag.
        dialog.Show(unitView.Skill,	unitView.SkillWaiting && ((unitView.Status & StatusType.Blind) <= 0), unitView.SkillReady > 0, OnSkill, SkillNo, OnCancel);
        gameMain.ShowTargetSkillRange(unitView.Uid);
        
		// The show and hide slides share skillDialogAnimationTimer, so resetting it here restarts
		// the timing from zero.
		skillDialogAnimationTimer = 0;        
        isShowSkillDialogAnimation = true;
        SoundManager.Instance.PlayOneShot(SkillDialogSE);
    }

    public AudioClip SkillDialogSE;
    
    private void OnSkill() {
        gameMain.ReadyUnitSkill(selectedUnitView.Uid);
        gameMain.HideTargetSkillRange(selectedUnitView.Uid);
        
        StartSkillDialogViewHide(false);
    }
    
    private void SkillNo() {
        gameMain.HideTargetSkillRange(selectedUnitView.Uid);
        
        StartSkillDialogViewHide(true);
    }
    
    private void OnCancel() {
        gameMain.CancelSkill(selectedUnitView.Uid);
        gameMain.HideTargetSkillRange(selectedUnitView.Uid);
        
        StartSkillDialogViewHide(false);
    }

    private void StartSkillDialogViewHide(bool inputOff) {
        // Reverses OnSkillReady's vector, so the hide slide carries the view from slot 0 back to
        // its own slot.
        targetMoveVector = defaultViewPosition[selectedUnitView.ViewIndex] - defaultViewPosition[0];
        
        hidInputOff = inputOff;
        skillDialogAnimationTimer = 0;
        isHideSkillDialogAnimation = true;
    }
    
    private bool hidInputOff = false;
			    
    /// <summary>
    /// Opening the leader skill dialog locks input and HideLeaderSkill unlocks it, in each case
    /// only when an input controller was found.
    /// </summary>
    private void ShowLeaderSkill() {
        if(input != null) {
            input.OnLock();
        }
	
		lskillDialog.Show();
    }
    
    private void HideLeaderSkill() {
        if(input != null) {
            input.OffLock();	
        }
	
		lskillDialog.Hide();
    }
    
    /* tutorial */
    public void ActiveView(int uid) {
        // The uid must be one that SetUnit registered in unitViewTable.
        UnitViewController unitView = (UnitViewController) unitViewTable[uid];
        unitView.OnActive();
    }

    public void InactiveView() {
        foreach(UnitViewController unitView in unitViews) {
            unitView.OffActive();
        }
    }
    
    public void ShowTutorialSkillReadyArrow() {
        foreach(UnitViewController unitView in unitViews) {
            unitView.ShowTutorialSkillReadyArrow();
        }
    }
    public void ShowTutorialSkillLeaderArrow() {
        // Only unitViews[0], the lowest-indexed active slot, gets the arrow.
        unitViews[0].ShowTutorialSkillArrow();
    }
}
