/*
 * Holds the per-character display tuning: three image offsets and five model scales, each for one
 * screen. Values come from a master row or, for a character with no row, from the id-only
 * constructor. That constructor leaves the offsets at zero and every scale at one, so the model
 * draws unscaled.
 */
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// One row of the character offset master: how far the standing image is shifted on each
	/// screen and how large the 3D model is drawn.
	/// </summary>
	public class CharacterOffset
	{
		public CharacterOffset(int _characterId)
		{
			this.characterId = _characterId;
			// A scale of 1 is neutral; the offsets keep their default of zero.
			this.CharacterDetailModelScale = 1f;
			this.CharactersModelScale = 1f;
			this.QuestMapModelScale = 1f;
			this.GachaModelScale = 1f;
			this.EffectionModelScale = 1f;
		}

		public CharacterOffset(Dictionary<string, object> _row)
		{
			this.characterId = Master.GetInt(_row, "character_id");
			// The offsets are read with no fallback value, while each scale below passes 1 as its
			// fallback.
			this.CharacterDetailImageOffset = Master.GetFloat(_row, "character_detail_image_offset");
			this.CharacterSceneImageOffset = Master.GetFloat(_row, "character_scene_image_offset");
			this.GachaSceneImageOffset = Master.GetFloat(_row, "gacha_scene_image_offset");
			this.CharacterDetailModelScale = Master.GetFloat(_row, "character_detail_model_scale", 1f);
			this.CharactersModelScale = Master.GetFloat(_row, "characters_model_scale", 1f);
			this.QuestMapModelScale = Master.GetFloat(_row, "quest_map_model_scale", 1f);
			this.GachaModelScale = Master.GetFloat(_row, "gacha_model_scale", 1f);
			this.EffectionModelScale = Master.GetFloat(_row, "effection_model_scale", 1f);
		}

		public int characterId { get; private set; }
		public float CharacterDetailImageOffset { get; private set; }
		public float CharacterSceneImageOffset { get; private set; }
		public float GachaSceneImageOffset { get; private set; }
		public float CharacterDetailModelScale { get; private set; }
		public float CharactersModelScale { get; private set; }
		public float QuestMapModelScale { get; private set; }
		public float GachaModelScale { get; private set; }
		public float EffectionModelScale { get; private set; }
	}
}
