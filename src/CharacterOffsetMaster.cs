using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Per-character image offsets and model scales (bundle Additional/Masters/character_offset,
	/// see Master).
	/// </summary>
	public class CharacterOffsetMaster
	{
		public CharacterOffsetMaster()
		{
			this.Data = new MasterData();
		}

		public MasterData Data { get; private set; }

		public void Load(object _json)
		{
			MasterData data = new MasterData();
			foreach (Dictionary<string, object> row in Master.GetRows(_json, null))
			{
				CharacterOffset offset = new CharacterOffset(row);
				data.offsets[offset.characterId] = offset;
			}
			this.Data = data;
		}

		public class MasterData
		{
			public Dictionary<int, CharacterOffset> offsets = new Dictionary<int, CharacterOffset>();

			/// <summary>
			/// A character without a row gets no offset and a scale of 1.
			/// </summary>
			public CharacterOffset GetCharacterOffset(int _characterId)
			{
				CharacterOffset offset;
				if (this.offsets.TryGetValue(_characterId, out offset))
				{
					return offset;
				}
				return new CharacterOffset(_characterId);
			}
		}
	}
}
