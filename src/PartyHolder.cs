/*
 * Caches the player's parties and the mercenaries offered by other players, and fills both from
 * game-server replies. Requests go out through Send2: 402 fetches a party, 401 saves one and 1304
 * fetches mercenaries. Methods tagged PacketDispatch with the same numbers handle the replies,
 * through the handler registered in the constructor. The ready and mercenaryReady flags are
 * cleared when a request is sent and set again when its reply arrives, so callers can poll them.
 * Initialize must run before parties are fetched or saved, because it creates both dictionaries
 * and captures the player ID that party requests carry.
 */
namespace Saga {

  //パーティクラス・ホルダ
  public class PartyHolder : GameManager.IStateChange, IDataHolder<Party, int> {

    //パーティ達
		private System.Collections.Generic.Dictionary <int, Party> parties;
    //傭兵達
    private System.Collections.Generic.Dictionary <int, Mercenary> mercenarys;

    //考える事が多くなってきたから
    public bool mercenaryReady = false;
    //読み込み準備
    public bool ready = false;

    //packetハンドラー
    private SessionBase.EventHandler packetDispatchHandler;

    //プレイヤーID（揃えておく）
    private int playerId;

    public PartyHolder () {
      // The handler is kept in a field so that Kill can unregister the same instance that was
      // registered here.
      packetDispatchHandler = Network.Instance.GetPacketHandler <PartyHolder> (this);
      Network.Instance.RegisterPacketHandler (packetDispatchHandler);
    }

		// obsolete: 旧仕様
		[System.Obsolete("Please Use GameManager.Inatance.XXXXX")]
		public static PartyHolder Instance { get { return GameManager.Instance.partyHolder; } }

		//インスタンスが生きているか
    public bool IsInitialized () {
      // This is true only once at least one party has been stored, whether by a 402 reply or by
      // Get, and not merely after the dictionary exists.
      return parties != null && 0 < parties.Count;
    }

    //部隊が存在するかどうか
    public bool IsInitializedWithType (int _partyType) {
      return parties != null && 0 < parties.Count && parties.ContainsKey (_partyType);
    }

    //傭兵ホルダーがあるかどうか
    public bool IsMercenary { get { return mercenarys != null && mercenaryReady; } }

    //インスタンスを作る（部隊）
    public void Initialize () {
      parties = new System.Collections.Generic.Dictionary <int, Party> ();
      mercenarys = new System.Collections.Generic.Dictionary<int,Mercenary> ();
      playerId = GameManager.GetPlayer().playerId;
      // When the player ID is 0, no party request is sent, so ready stays false and no party 1 is
      // loaded.
      if (playerId == 0) {//開発用
				MessageBox.Show ("Not Found PlayerId");
			} else {
				InitializeWithType (1);//パーティは通常バトルでいつも使う奴を入れておく
			}
    }

    public void Kill () {
      Network.Instance.UnregisterPacketHandler (packetDispatchHandler);
      if (parties != null) {
        parties.Clear ();
      }
    }

    //パーティの種類を指定してインスタンスを作る
    public void InitializeWithType (int _partyType) {
      // ready stays false until ReceivedParty runs for the 402 reply.
      ready = false;
      Network.Instance.GameServer.Send2 (PacketMessage.Create (402, new System.Collections.Generic.Dictionary<string, object> () {
        { "player_id", playerId },
        { "party_id", _partyType }
      }, 30));
    }

    //部隊を取って来たか
    [PacketDispatch (402)]
    public PacketResult ReceivedParty (IMessage _msg) {
      if (!_msg.IsStateOK) {
        switch (_msg.StateCode) {
          case 5:
            // State code 5 is not treated as an error; like every other failed state, it stores
            // nothing.
            ready = true;
            break;
          default:
            break;
        }
      } else {
        AddPartyInstance (_msg.MessageData);
      }

      // This runs after both success and failure, so ready means "the reply arrived", not "the
      // party loaded".
      ready = true;

      return PacketResult.SUCCESS;
    }

    //傭兵情報を取る
    public void InitializeMercenary () {
      mercenaryReady = false;
      Network.Instance.GameServer.Send2 (PacketMessage.Create (1304, null, 30));
    }

    //傭兵のデータ構成
    [PacketDispatch (1304)]
    public PacketResult ReceivedMercenary (IMessage _msg) {
      if (_msg.IsStateOK) {
        // Each successful reply replaces the whole mercenary set. Because of this, the update
        // branch below only catches a player ID that appears twice in the same reply.
        mercenarys.Clear ();
  
        SimpleJSON.JSONArray characters = (SimpleJSON.JSON.Parse(_msg.MessageData["json_characters"].ToString ()).AsArray);
        for (int i = 0; i < characters.Count; i++) {
          var character = characters [i];
          // This local playerId hides the field of the same name and holds the mercenary owner's
          // ID, not the current player's.
          int playerId = character ["other_player"]["player_id"].AsInt;

          Mercenary mercenary;
          if (mercenarys.ContainsKey (playerId.ToInt ())) {
            mercenary = mercenarys [playerId];
            mercenary.UpdateParameters (character ["character"].ToString (), 
              character["sort"].AsInt, 
              character["reward_amount"].AsInt);
          } else {
            mercenary = Mercenary.Create (character);
            mercenarys.Add (playerId.ToInt (), mercenary);
          }
        }
      }
      // This is set even when the reply failed, in which case the previous mercenaries stay in
      // place.
      mercenaryReady = true;
      return PacketResult.SUCCESS;
    }

    //誰の傭兵なの
    public System.Collections.Generic.List <Character> GetMercenary (int playerId = 0) {
      System.Collections.Generic.List <Character> characters = new System.Collections.Generic.List <Character> ();

      // When the ID is 0 or unknown, the method falls through and returns the characters of every
      // mercenary, merged in dictionary order.
      if (playerId != 0 && mercenarys.ContainsKey (playerId)) {
        characters.AddRange (mercenarys [playerId].characters);
      } else {
        foreach (System.Collections.Generic.KeyValuePair <int, Mercenary> kv in mercenarys) {
          characters.AddRange (kv.Value.characters);
        }
      }
      return characters;
    }

    //傭兵消す
    public void ClearMercenary () {
      mercenaryReady = false;
      if (mercenarys != null) {
        mercenarys.Clear ();
      }
    }

    //オーナーだれ？
    public OtherPlayer GetMercenaryOwnerPlayer (int _playerId) {
      if (mercenarys != null && mercenarys.ContainsKey (_playerId)) {
        return mercenarys [_playerId].ownerPlayer;
      }
      return null;
    }

    //傭兵が何番目だっけ
    public int GetMercenarySort (int _playerId, int _characterId) {
      if (mercenarys != null && mercenarys.ContainsKey (_playerId)) {
        return mercenarys [_playerId].GetSort (_characterId);
      }
      return 0;
    }

    //傭兵の報酬データ
    public int GetMercenaryReward (int _playerId, int _characterId) {
      if (mercenarys != null && mercenarys.ContainsKey (_playerId)) {
        return mercenarys [_playerId].GetReward (_characterId);
      }
      return 0;
    }

    /// <summary>
    /// 部隊をAdd
    /// </summary>
    /// <param name="_data">Data.</param>
    public void AddPartyInstance (System.Collections.Generic.Dictionary <string, object> _data) {
      var entity = Party.Create (_data);

      // A party ID that is already stored is overwritten by the newly created entity rather than
      // merged into it.
      if (parties.ContainsKey (entity.partyId)) {
				parties [entity.partyId] = entity;
      } else {
				parties.Add (entity.partyId, entity);
      }
    }

		public Party Get (int _partyId) {
			if (parties == null) {
				parties = new System.Collections.Generic.Dictionary <int, Party> ();
			}
			// A missing party is created on demand with only its party_id set, so Get never
			// returns null.
			if (!parties.ContainsKey (_partyId)) {
        var p = new Party ();
				var param = new System.Collections.Generic.Dictionary <string, object> () {
					{ "party_id", _partyId }
				};
        p.Initialize(param);
				parties.Add (_partyId, p);
			}
			return parties[_partyId];
		}

    public void ClearParty() {
      parties.Clear();
    }

    public System.Collections.Generic.Dictionary <int, Party> Gets () {
      // This returns the live dictionary, so changes the caller makes to it alter this holder's
      // state.
      return parties;
    }

    /// <summary>
    /// パーティを保存する
    /// </summary>
    /// <param name="_partyType">Party type.</param>
    /// <param name="_params">Params.</param>
    public void SaveParty (int _partyType, System.Collections.Generic.Dictionary <string, object> _params) {
      ready = false;
      // _params must not already hold player_id or party_id, because Dictionary.Add throws on a
      // duplicate key.
      _params.Add ("player_id", playerId);
      _params.Add ("party_id", _partyType);
      
      var entity = Get (_params ["party_id"].ToInt ());
      // The local party is updated before the server confirms the save, so it reflects the new
      // values even if the 401 request fails.
      entity.UpdateParameters (_params);
      Network.Instance.GameServer.Send2 (PacketMessage.Create (401, _params, 30));

    }

    //部隊を保存した
    [PacketDispatch(401)]
    public PacketResult ReceivedSaveParty (IMessage _msg) {
      // ready is set again whatever the 401 reply's state; the reply's data is not read.
      ready = true;
      return PacketResult.SUCCESS;
    }

	}
}
