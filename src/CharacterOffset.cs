namespace Saga
{
	/// <summary>
	/// Per-character placement of the standing image and scale of the 3D model on each screen,
	/// one row of the character offset master.
	/// </summary>
	public class CharacterOffset
	{
		/// <summary>Vertical offset of the standing image in the character detail popup.</summary>
		public float CharacterDetailImageOffset;
		/// <summary>Vertical offset of the standing image on the character list screen.</summary>
		public float CharacterSceneImageOffset;
		/// <summary>Vertical offset of the standing image on the gacha screen.</summary>
		public float GachaSceneImageOffset;

		/// <summary>Model scale in the character detail popup.</summary>
		public float CharacterDetailModelScale = 1f;
		/// <summary>Model scale on the character list screen.</summary>
		public float CharactersModelScale = 1f;
		/// <summary>Model scale on the quest map.</summary>
		public float QuestMapModelScale = 1f;
		/// <summary>Model scale on the gacha screen.</summary>
		public float GachaModelScale = 1f;
		/// <summary>Model scale in the evolution and release effects.</summary>
		public float EffectionModelScale = 1f;
	}
}
