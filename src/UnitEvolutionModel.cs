/// <summary>
/// Describes the materials for evolving a unit: each material record holds counts for one unit id
/// and derives flags from them. UnitEvolutionModel fills a fixed number of slots, and a mid of 0
/// marks an empty slot, which both its count and its check skip.
/// </summary>
public class UnitEvolutionMaterialModel
{
	public int mid;
	public int ownedCount;
	public int duplicatedCount;
	public int deckedCount;
	public int exploreCount;
	public int favoriteCount;
	public int consumableUid;

	public bool consumable
	{ get { return (this.consumableUid != 0); } }
	public bool containsDeckedUnit
	{ get { return (0 < this.deckedCount); } }
	public bool containsExploreUnit
	{ get { return (0 < this.exploreCount); } }
	public bool containsFavoriteUnit
	{ get { return (0 < this.favoriteCount); } }
	/// <summary>
	/// Passes only while owned exceeds duplicated, e.g. owned 3 and duplicated 2 passes, while 2
	/// and 2 fails.
	/// </summary>
	public bool evolutable
	{ get { return (this.duplicatedCount < this.ownedCount); } }
}

public class UnitEvolutionModel
{
	public int baseMid;
	public int resultMid;
	public UnitEvolutionMaterialModel[] materials;

	/// <summary>
	/// Every slot gets an object, so the loops below never meet null.
	/// </summary>
	public UnitEvolutionModel()
	{
		this.materials = new UnitEvolutionMaterialModel[GameUtility.EVOLUTION_MATERIAL_NUM_MAX];
		for (int i = 0; i < this.materials.Length; i++)
		{
			this.materials[i] = new UnitEvolutionMaterialModel();
		}
	}

	public int materialCount
	{
		get
		{
			int result = 0;
			foreach (var material in this.materials)
			{
				if (material.mid != 0)
				{
					++result;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Empty slots are skipped, so a model with no materials set yields true.
	/// </summary>
	public bool evolutable
	{
		get
		{
			foreach (var material in this.materials)
			{
				if (material.mid == 0)
				{
					continue;
				}

				if (!(material.evolutable))
				{
					return false;
				}
			}
			return true;
		}
	}
}
