using UnityEngine;

namespace tk2dRuntime
{
	/// <summary>
	/// Sprite collection force build.
	/// </summary>
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Only components that return true here have ForceBuild called on them when that
		/// collection is rebuilt.
		/// </summary>
		bool UsesSpriteCollection( tk2dSpriteCollectionData spriteCollection );
		void ForceBuild();
	};
}
