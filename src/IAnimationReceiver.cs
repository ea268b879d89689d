/// <summary>
/// Animation receiver.
/// アニメーションのイベントを受け取る
/// </summary>
public interface IAnimationReceiver
{
	// Called with the tag of each user trigger event of the animation
	void ReceiveMessage(AnimationController subject, string tag);
}
