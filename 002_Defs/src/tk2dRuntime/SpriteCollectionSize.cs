/*
 * Pairs an orthographic size with a target height, created through Explicit with given values or
 * through ForTk2dCamera with the fixed values 0.5 and 1.0.
 */
namespace tk2dRuntime
{
	public class SpriteCollectionSize
	{
		public float orthoSize;
		public float targetHeight;

		protected SpriteCollectionSize(float orthoSize, float targetHeight)
		{
			this.orthoSize = orthoSize;
			this.targetHeight = targetHeight;
		}
		
		public static SpriteCollectionSize Explicit(float orthoSize, float targetHeight)
		{
			return new SpriteCollectionSize(orthoSize, targetHeight);
		}

		public static SpriteCollectionSize ForTk2dCamera()
		{
			return new SpriteCollectionSize(0.5f, 1.0f);
		}
	}
}
