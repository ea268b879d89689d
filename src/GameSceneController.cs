/*
 * Loads what a dungeon break or a battle scene needs before it is built. First it gets the server
 * result for the break or fight, then the unit and stage asset bundles, then the music. Complete
 * sends each WWWManager finish to DidDownloadData or DidDownloadAssetBundle according to wwwType.
 * Bundle progress is tracked by countingSemaphore together with successDownloadAssetBundle, and
 * Update only moves on to music loading when both show completion. CreateScene then builds the
 * stage from the prefabs loaded in AssetBundleLoad and caches every unit collected in downLoads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


public class GameSceneController : SceneController, WWWManagerDelegate, WWWOperationDelegate
{
    private static readonly string TAG = "GameSceneController";
    /// <summary>
    /// Set to the number of operations queued on the manager in DownLoadAssetBundle and decremented
    /// by AssetBundleDownloadCallBack; Update waits for it to reach zero.
    /// </summary>
    private int countingSemaphore = 0;

    /// <summary>
    /// Stage used for every battle, always paired with an asset bundle count of 2 in StageDownload.
    /// </summary>
    private readonly int battleStageId = 7;
    /// <summary>
    /// Unmodified stage id; it names the prefabs in AssetBundleLoad and is passed to
    /// GameFactory.Build in CreateScene. The two prefab fields are filled by AssetBundleLoad and
    /// cleared in DestroyContents.
    /// </summary>
    private int stageId;
    private GameObject stageAnimPfb;
    private GameObject stageSpritePfb;

    /// <summary>
    /// Set when handling a model-data success throws; DidDownloadData then reports SaveFileDamaged
    /// no matter what result the manager gives.
    /// </summary>
    private bool wwwError = false;
    /// <summary>
    /// Set either by a successful bundle completion or at once when nothing was queued; Update
    /// consumes it.
    /// </summary>
    private bool successDownloadAssetBundle = false;

    /// <summary>
    /// Every player and enemy unit seen in DownLoadAssetBundle, duplicates included, so CreateScene
    /// can cache each one. It is cleared after building and on bundle failure.
    /// </summary>
    private List<GameUnitModel> downLoads = new List<GameUnitModel>();

    void Update()
    {
        // Both conditions are needed. The stage bundle's callback fires only at the end of the
        // AssetBundleLoad coroutine, which can be frames after the manager has reported success.
        if (successDownloadAssetBundle && countingSemaphore == 0)
        {
            // Cleared before the call so the music load starts only once.
            successDownloadAssetBundle = false;
            SuccessDownloadAssetBundle();
        }
    }

    public override void DownLoadData(Action<SceneResult, WWW_ERROR_CODE> m, bool retry)
    {
        // On retry the manager repeats its pending work. Otherwise exactly one operation is
        // queued: a battle fight that carries the VS ticket bet, or a dungeon break, each swapped
        // for its Res variant when IsReBreak is set.
        didDownload = m;
        WWWManager www = WWWManager.Instance;
        // ModelData makes Complete route this round to DidDownloadData.
        wwwType = WWW_TYPE.ModelData;
        if (retry)
        {
            www.Retry(this);
        }
        else
        {
            if (GamePlayManager.Instance.IsBattle)
            {
                if (GamePlayManager.Instance.IsReBreak)
                {
                    www.SetOperation(WWWManager.GetOperation<WWWBattleFightResOperation>(this).Build());
                }
                else
                {
                    int vsTicketBet = MenuManager.Instance.VsTicketBet;
                    www.SetOperation(WWWManager.GetOperation<WWWBattleFightOperation>(this).Build(vsTicketBet));
                }
            }
            else
            {
                if (GamePlayManager.Instance.IsReBreak)
                {
                    www.SetOperation(WWWManager.GetOperation<WWWBreakDungeonResOperation>(this).Build());
                }
                else
                {
                    www.SetOperation(WWWManager.GetOperation<WWWBreakDungeonOperation>(this).Build());
                }
            }
            www.StartOperations(this);
        }
    }

    public override void DownLoadAssetBundle(Action<WWW_RESULT, WWW_ERROR_CODE> m)
    {
        didDownloadAssetBundle = m;
        successDownloadAssetBundle = false;

        UnitFactory factory = UnitFactory.Instance;
        // Ids already queued during this call, so an id shared by several units is downloaded
        // once; every unit is still added to downLoads.
        Dictionary<int, bool> cached = new Dictionary<int, bool>();

        downLoads.Clear();

        // Player units are read only from Units(0), while enemy units are read from every area
        // from 0 to AreaNum - 1.
        GameUnitModel[] playerUnits = GamePlayManager.Instance.Player.Units(0);
        foreach (GameUnitModel unit in playerUnits)
        {
            if (!factory.CachedKey(unit.Id) && !cached.ContainsKey(unit.Id))
            {
                factory.AssetBundleDownload(unit.Id, GameUtility.AssetBundleType.Unit, AssetBundleDownloadCallBack);
                cached.Add(unit.Id, true);
            }
            downLoads.Add(unit);
        }

        int len = GamePlayManager.Instance.AreaNum;
        for (int i = 0; i < len; i++)
        {
            GameUnitModel[] enemyUnits = GamePlayManager.Instance.Enemy.Units(i);
            foreach (GameUnitModel unit in enemyUnits)
            {
                if (!factory.CachedKey(unit.Id) && !cached.ContainsKey(unit.Id))
                {
                    factory.AssetBundleDownload(unit.Id, GameUtility.AssetBundleType.Unit, AssetBundleDownloadCallBack);
                    cached.Add(unit.Id, true);
                }
                downLoads.Add(unit);

                // An award is fetched as a unit bundle only when it is a pawn with a positive id.
                if (!factory.CachedKey(unit.Award) && !cached.ContainsKey(unit.Award) && unit.AType == AwardType.Pawn && unit.Award > 0)
                {
                    factory.AssetBundleDownload(unit.Award, GameUtility.AssetBundleType.Unit, AssetBundleDownloadCallBack);
                    cached.Add(unit.Award, true);
                }
            }
        }
        cached.Clear();

        // Battles use stage 7 with a bundle count of 2; dungeons take both values from the dungeon
        // model.
        if (GamePlayManager.Instance.IsBattle)
        {
            StageDownload(2, battleStageId);
        }
        else
        {
            DungeonMasterModel dungeon = GamePlayManager.Instance.DungeonModel;
            StageDownload(dungeon.AssetBundleCount, dungeon.ParseSId);
        }

        WWWManager www = WWWManager.Instance;

        wwwType = WWW_TYPE.AssetBundleData;

        // The counter starts at the manager's queued count, so each queued operation must report
        // through AssetBundleDownloadCallBack. With nothing queued, success is flagged directly
        // and Update continues on the next frame.
        if (www.Count > 0)
        {
            countingSemaphore = www.Count;
            www.StartOperations(this);
        }
        else
        {
            countingSemaphore = 0;
            successDownloadAssetBundle = true;
        }
    }

    public void StageDownload(int _assetBundleCount, int _stageId)
    {
        // Derives the bundle id. When the count is above 1 and the stage id is even, the odd id
        // just below it is used, then count × 1000 is added. Examples: battle count 2, stage 7
        // gives 2007; count 3, stage 12 gives 11 + 3000 = 3011; count 1, stage 12 gives 1012.
        stageId = _stageId;
        int id = (_assetBundleCount > 1 && _stageId % 2 == 0) ? _stageId - 1 : _stageId;
        id += _assetBundleCount * 1000;
        int ver = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.Stage, id);

        WWWManager www = WWWManager.Instance;
        // The operation lives on a new GameObject. op.Id keeps the stage id for prefab names,
        // while Initialize receives the derived bundle id.
        GameObject obj = new GameObject();
        WWWAssetBundleOperation op = obj.AddComponent<WWWAssetBundleOperation>();
        op.target = this;
        op.Id = stageId;
        op.Initialize(id, GameUtility.AssetBundleType.Stage, ver, AssetBundleDownloadCallBack);
        www.SetOperation(op);

    }

    /// <summary>
    /// Runs once per finished, failed, cancelled or stage-loaded bundle; id and type are ignored.
    /// </summary>
    void AssetBundleDownloadCallBack(int id, GameUtility.AssetBundleType type)
    {
        countingSemaphore--;
    }

    private void SuccessDownloadAssetBundle()
    {
        // The result jingle is always loaded. Battles add music 1, and dungeons add each distinct
        // area bgm once.
        List<string> musics = new List<string>();
        musics.Add("jingle_battle_result");

        if (GamePlayManager.Instance.IsBattle)
        {
            musics.Add(SoundManager.Instance.GetMusicName(1));
        }
        else
        {
            FloorMasterModel floor = GamePlayManager.Instance.FloorModel;
            Dictionary<int, bool> cached = new Dictionary<int, bool>(floor.areas.Length);
            foreach (AreaMasterModel area in floor.areas)
            {
                if (cached.ContainsKey(area.bgm))
                {
                    continue;
                }
                musics.Add(SoundManager.Instance.GetMusicName(area.bgm));
                cached.Add(area.bgm, true);
            }
        }
        // The caller learns of success only after the music bundles finish loading.
        SoundManager.Instance.LoadAssetBundle(musics, () =>
        {
            didDownloadAssetBundle(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
        });
    }

    public override void CreateScene()
    {
        // A dungeon floor is recorded as broken before anything is built.
        if (!GamePlayManager.Instance.IsBattle)
        {
            UserManager.Instance.BreakFloor(GamePlayManager.Instance.DungeonId, GamePlayManager.Instance.FloorId);
        }

        // The base creates the factory, background and contents first, and the stage build after
        // it relies on the prefabs AssetBundleLoad stored.
        base.CreateScene();

        GameFactory.Instance.Build(stageId, stageSpritePfb, stageAnimPfb);
        foreach (GameUnitModel model in downLoads)
        {
            // Each collected unit, duplicates included, gets an animation cache and a base cache
            // with a count of 1.
            UnitFactory.Instance.CreateUnitAnimCache(model.Id, 1);
            GameFactory.Instance.CreateUnitBaseCache(model.Stand, model.Size, 1);
        }
        downLoads.Clear();
    }

    public override void DestroyContents(Action m)
    {
        // Contents are destroyed here, so the base finds them null and skips them.
        stageSpritePfb = null;
        stageAnimPfb = null;
        if (contents != null)
        {
            GameObject.Destroy(contents);
            contents = null;
        }

        // With a started and active BP fever, the loading dialog is paused and the fever overlay
        // is shown. Loading resumes and the base teardown runs only from the overlay's callback.
        if (GamePlayManager.Instance.HasBpFeverStarted() && GameManager.Instance.IsBpFever)
        {
            SceneManager.Instance.PauseLoadingDialog((toPlay) =>
            {
                GameObject fever = GameFactory.Instance.CreateBpFever();
                OverlayManager.Instance.ShowOverlayImmediately(fever, () =>
                {
                    toPlay();
                    base.DestroyContents(m);
                });
            });
        }
        else
        {
            base.DestroyContents(m);
        }
    }

    public void WWWSuccess(WWWOperation op)
    {
        #region saveFileDamaged_override

        // Only the model-data branches are inside the try. An exception sets wwwError and falls
        // through to the asset bundle check, which those types do not match.
        try
        {
            wwwError = false;

            if (op.GetType() == typeof(WWWBreakDungeonOperation) || op.GetType() == typeof(WWWBreakDungeonResOperation))
            {
                BreakDungeonModel model = (BreakDungeonModel)op.GetVals();
                GamePlayManager.Instance.BreakModel = model;
                // Stamina is consumed using the model's staRecTime.
                UserManager.Instance.ConsumeStamina(model.staRecTime);
                // Tutorial floors 2000001 and 2000002 finish their matching tutorial step; other
                // floors change nothing.
                if (GameManager.Instance.IsPlayTutorial)
                {
                    switch (GamePlayManager.Instance.FloorId)
                    {
                        case 2000001:
                            GameManager.Instance.FinishTutorial(GameUtility.TutorialState.BreakDungeon1);
                            break;
                        case 2000002:
                            GameManager.Instance.FinishTutorial(GameUtility.TutorialState.BreakDungeon2);
                            break;
                    }
                }
                return;
            }
            else if (op.GetType() == typeof(WWWBattleFightOperation) || op.GetType() == typeof(WWWBattleFightResOperation))
            {
                BattleFightModel model = (BattleFightModel)op.GetVals();
                GamePlayManager.Instance.BattleModel = model;
                // Only a fresh fight spends VS tickets; the Res variant does not.
                if (op.GetType() == typeof(WWWBattleFightOperation))
                {
                    UserManager.Instance.ConsumeVsTicket(MenuManager.Instance.VsTicketBet);
                }
                return;
            }
        }
        catch (Exception)
        {
            wwwError = true;
        }
        #endregion

        if (op.GetType() == typeof(WWWAssetBundleOperation))
        {
            WWWAssetBundleOperation www = op as WWWAssetBundleOperation;
            AssetBundle asset = (AssetBundle)op.GetVals();
            // Loading is asynchronous, so the operation's callback fires from the coroutine and
            // not here.
            StartCoroutine(AssetBundleLoad(asset, www.Id, www.CallBack));
        }
    }

    IEnumerator AssetBundleLoad(AssetBundle asset, int id, AssetBundleLoadCallBack callBack)
    {
        // Prefab names come from the id padded to three digits, for example id 7 gives "st007_s"
        // and "st007_a".
        string sName = string.Format("st{0:D3}_s", id);
        string aName = string.Format("st{0:D3}_a", id);

        // If either prefab is missing, the callback still fires so the counter drops, and the
        // prefab fields are left unchanged.
        if (!asset.Contains(sName) || !asset.Contains(aName))
        {
            if (callBack != null)
            {
                callBack(id, GameUtility.AssetBundleType.Stage);
            }
            yield break;
        }

        AssetBundleRequest r1 = asset.LoadAsync(sName, typeof(GameObject));
        while (!r1.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        stageSpritePfb = r1.asset as GameObject;

        AssetBundleRequest r2 = asset.LoadAsync(aName, typeof(GameObject));
        while (!r2.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        stageAnimPfb = r2.asset as GameObject;

        // false unloads the bundle but keeps the two loaded prefabs usable.
        asset.Unload(false);

        if (callBack != null)
        {
            callBack(id, GameUtility.AssetBundleType.Stage);
        }
    }

    public void WWWCancel(WWWOperation op)
    {
        // A cancelled bundle still fires its callback so countingSemaphore can reach zero.
        if (op.GetType() == typeof(WWWAssetBundleOperation))
        {
            WWWAssetBundleOperation www = op as WWWAssetBundleOperation;
            www.CallBack(www.AssetId, www.Type);
        }
    }

    public void WWWFailed(WWWOperation op)
    {
        // A failed bundle still fires its callback so countingSemaphore can reach zero.
        if (op.GetType() == typeof(WWWAssetBundleOperation))
        {
            WWWAssetBundleOperation www = op as WWWAssetBundleOperation;
            www.CallBack(www.AssetId, www.Type);
        }
    }

    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
    {
        // Indexed by the WWW_TYPE value (ModelData 0, AssetBundleData 1), so the order must match
        // the enum.
        Action<WWW_RESULT, WWW_ERROR_CODE>[] wwwCompleteMethods = new Action<WWW_RESULT, WWW_ERROR_CODE>[]
        {
            DidDownloadData,
            DidDownloadAssetBundle
        };

        Action<WWW_RESULT, WWW_ERROR_CODE> method = wwwCompleteMethods[(int)wwwType];

        if (method != null)
        {
            method(rCode, errorCode);
        }
    }

    void DidDownloadData(WWW_RESULT res, WWW_ERROR_CODE errorCode)
    {
        // A handling error takes priority. The manager is cleared and SaveFileDamaged is reported
        // after the dialog hides.
        if (wwwError)
        {
            wwwError = false;
            WWWManager.Instance.Clear();
            DialogManager.Instance.Hide(() =>
            {
                didDownload(SceneResult.Failed, WWW_ERROR_CODE.SaveFileDamaged);
            });
            return;
        }

        if (res == WWW_RESULT.Success)
        {
            didDownload(SceneResult.Success, WWW_ERROR_CODE.Normal);
        }
        else if (errorCode == WWW_ERROR_CODE.FailedDungeonExpired)
        {
            DialogManager.Instance.Hide(() =>
            {
                DialogManager.Instance.ShowWWWDialog(StringUtility.FAILED_DUNGEON_TITLE,
                                                     StringUtility.FAILED_DUNGEON_EXPIRED_MESSAGE,
                                                     StringUtility.OK,
                                                     () =>
                {
                    didDownload(SceneResult.Failed, errorCode);
                }, false, errorCode);
            });
        }
        else
        {
            DialogManager.Instance.Hide(() =>
            {
                DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY,
                                                       errorCode,
                                                    () =>
                {
                    didDownload(SceneResult.Retry, errorCode);
                },
                                                    () =>
                {
                    didDownload(SceneResult.Failed, errorCode);
                }, false);
            });
        }
    }

    void DidDownloadAssetBundle(WWW_RESULT res, WWW_ERROR_CODE errorCode)
    {
        // Success is deferred to Update, which also waits for the counter. Failure drops the
        // collected units and reports at once.
        if (res == WWW_RESULT.Success)
        {
            successDownloadAssetBundle = true;
        }
        else
        {
            downLoads.Clear();
            didDownloadAssetBundle(res, errorCode);
        }
    }
}
