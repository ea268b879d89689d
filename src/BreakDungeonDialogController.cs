/*
 * Shows the dungeon and floor currently in play, read from GamePlayManager, together with an
 * animated stage icon. Start looks up both names in the master data and builds the icon. OnEnable
 * and OnDisable then resume and stop the icon's animation.
 */
using UnityEngine;

public class BreakDungeonDialogController : UIDialogViewController
{
		public GameObject dungeonNameObject;
		public GameObject floorNameObject;
		public GameObject DungeonIcon;
		private UIShadowTextController dungeonName;
		private tk2dTextMesh floorName;
		private tk2dAnimatedSprite mDungeonIcon;

		public BreakDungeonDialogController()
		{
		}

		private void OnDisable()
		{
				if (this.mDungeonIcon != null) {
						this.mDungeonIcon.Stop();
				}
		}

		private void OnEnable()
		{
				// The null check covers an enable that happens before Start has added the sprite.
				if (this.mDungeonIcon != null) {
						this.mDungeonIcon.Play();
				}
		}

		private void OnDestroy()
		{
				base.ShowedEvent -= new UIDialogViewController.DialogHandlerDelegate(this.ShowedView);
		}

		private void Awake()
		{
				this.dungeonName = this.dungeonNameObject.GetComponent<UIShadowTextController>();
				this.floorName = this.floorNameObject.GetComponent<tk2dTextMesh>();
				base.ShowedEvent += new UIDialogViewController.DialogHandlerDelegate(this.ShowedView);
		}

		protected override void Start()
		{
				base.Start();
				DungeonMasterModel dungeonModel_t = MasterManager.Instance.GetDungeon(GamePlayManager.Instance.DungeonId);
				this.dungeonName.Text = dungeonModel_t.name;
				FloorMasterModel floorModel_t = dungeonModel_t.GetFloor(GamePlayManager.Instance.FloorId);
				this.floorName.text = string.Format("- {0} -", floorModel_t.name);
				this.floorName.Commit();
				// The sprite component is added only once, so a repeated Start reuses it instead
				// of stacking components.
				if (this.mDungeonIcon == null) {
						this.mDungeonIcon = this.DungeonIcon.AddComponent<tk2dAnimatedSprite>();
				}
				this.mDungeonIcon.anim = CommonFactory.Instance.GetStageIconAnimation(dungeonModel_t.sId);
				// The clip name is "st" followed by the parsed id padded to three digits, so 7
				// becomes "st007".
				this.mDungeonIcon.clipId = this.mDungeonIcon.GetClipIdByName(string.Format("st{0:D3}", dungeonModel_t.ParseSId));
				this.mDungeonIcon.Play();
		}

		private void ShowedView(UIDialogViewController view)
		{
		}
}
