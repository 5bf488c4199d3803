// Stand-in for VoxelBusters Cross Platform Native Plugins' NPBinding: the entry point to the
// device's billing, notification, game-services and utility features. What a device would answer
// later arrives on a later frame of the stand-in's loop: a hidden "NPBinding" object delivers it.
using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class NPBinding : MonoBehaviour
{
	private static readonly Billing billing = new Billing();
	private static readonly NotificationService notificationService = new NotificationService();
	private static readonly GameServices gameServices = new GameServices();
	private static readonly UtilityService utility = new UtilityService();
	private static readonly List<Action> pending = new List<Action>();
	private static NPBinding driver;

	public static Billing Billing
	{
		get { return billing; }
	}

	public static NotificationService NotificationService
	{
		get { return notificationService; }
	}

	public static GameServices GameServices
	{
		get { return gameServices; }
	}

	public static UtilityService Utility
	{
		get { return utility; }
	}

	/// <summary>Queues a device answer; it is delivered on the next frame.</summary>
	internal static void Post(Action _answer)
	{
		if (driver == null)
		{
			GameObject go = new GameObject("NPBinding");
			DontDestroyOnLoad(go);
			driver = go.AddComponent<NPBinding>();
		}
		pending.Add(_answer);
	}

	private void Update()
	{
		Action[] answers = pending.ToArray();
		pending.Clear();
		foreach (Action answer in answers)
		{
			try
			{
				answer();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	private void OnDestroy()
	{
		if (driver == this)
		{
			driver = null;
			pending.Clear();
		}
	}
}
