/*
 * Swaps every renderer in two crystal groups to its group's off material when SetDisabledColor is
 * called.
 */
using UnityEngine;


namespace Saga
{
	public class CrystalObjectHelper : MonoBehaviour
	{
		[SerializeField]
		private MeshRenderer[] Crystal01MeshRenderers;
		
		[SerializeField]
		private MeshRenderer[] Crystal02MeshRenderers;
		
		[SerializeField]
		private Material Crystal01OffMaterial;
		
		[SerializeField]
		private Material Crystal02OffMaterial;
		
		/// <summary>
		/// Each array is paired with its own off material, so the two crystal groups can look
		/// different when disabled.
		/// </summary>
		public void SetDisabledColor()
		{
			for (int i=0; i<Crystal01MeshRenderers.Length; i++)
			{
				Crystal01MeshRenderers[i].material = Crystal01OffMaterial;
			}
			
			for (int i=0; i<Crystal02MeshRenderers.Length; i++)
			{
				Crystal02MeshRenderers[i].material = Crystal02OffMaterial;
			}
		}
	}
}
