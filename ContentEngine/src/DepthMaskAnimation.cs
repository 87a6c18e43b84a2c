/// <summary>
/// The depth mask layer of the AR view; it follows the chrome scan states as every AnimationBase2
/// does and adds nothing of its own.
/// </summary>
public class DepthMaskAnimation : AnimationBase2
{
}
