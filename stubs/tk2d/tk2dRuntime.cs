// Stand-in for 2D Toolkit's runtime types that src names: the collection size for sprites made from a texture, and the tile map namespace.
namespace tk2dRuntime
{
	public class SpriteCollectionSize { }
}

// src only imports this namespace; it uses nothing in it.
namespace tk2dRuntime.TileMap {}
