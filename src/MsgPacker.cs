/*
 * Thin wrapper over BoxingPacker that packs any object to bytes and unpacks bytes back, casting
 * the result to the requested type.
 */
using MsgPack;

using UnityEngine;


namespace Saga
{
	public class MsgPacker
	{
		#region constructors
		public MsgPacker()
		{
		}
		#endregion

		#region public methods
		public byte[] Pack<T>(object _data)
		{
			BoxingPacker packer = new BoxingPacker ();

			return packer.Pack (_data);
		}
		public byte[] Pack(object _data)
		{
			return Pack<object> (_data);
		}
		/// <summary>
		/// The cast throws InvalidCastException when the unpacked object is not a T.
		/// </summary>
		public T Unpack<T>(byte[] _data)
		{
			BoxingPacker packer = new BoxingPacker ();

			object tmp = packer.Unpack (_data);

			return (T)tmp;
		}

		#endregion
	}
}
