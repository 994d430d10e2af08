/*
 * Wraps the native propulsor_glue library for Steam platform services: stats, achievements, a
 * leaderboard and cloud files. Init must succeed first, because every call except
 * GetFileSizeFromCloud is gated on the init flag. Update should run each frame so RunFrame drives
 * the native side, and Destroy or the finalizer shuts it down.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class PropulsorSteam
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Auto)]
	public delegate void DebugCallback(int severity, IntPtr msg);

	[DllImport("propulsor_glue")]
	private static extern void CreateSteamPropulsor(int appId);

	[DllImport("propulsor_glue")]
	private static extern void DestroyPropulsor();

	[DllImport("propulsor_glue")]
	private static extern void RunFrame();

	[DllImport("propulsor_glue")]
	private static extern int InitPropulsor();

	[DllImport("propulsor_glue")]
	private static extern void SetDebugCallback(DebugCallback callback);

	[DllImport("propulsor_glue", CharSet = CharSet.Ansi)]
	private static extern void UpdateLeaderboard(string lbName, int score);

	[DllImport("propulsor_glue", CharSet = CharSet.Ansi)]
	private static extern void SetAchievement(string id);

	[DllImport("propulsor_glue", CharSet = CharSet.Ansi)]
	private static extern void SetStat(string id, int value);

	[DllImport("propulsor_glue")]
	private static extern void StoreStats();

	[DllImport("propulsor_glue")]
	private static extern int GetCloudFileSize(string fileName);

	[DllImport("propulsor_glue")]
	private static extern void WriteCloudFile(string fileName, byte[] data, int size);

	[DllImport("propulsor_glue")]
	private static extern int ReadCloudFile(string fileName, IntPtr data, int size);

	/// <summary>
	/// Kept in a field so the delegate passed to native code stays reachable and is not collected
	/// while the library may still call it.
	/// </summary>
	private DebugCallback debugCallback = new DebugCallback(debugCallbackFunc);
	private bool init;

	public PropulsorSteam()
	{
		init = false;
	}

	public static void debugCallbackFunc(int severity, IntPtr msg)
	{
		Debug.Log("Steam Debug Callback Func severity = " + severity + " -- Message:  " + Marshal.PtrToStringAnsi(msg));
	}

	~PropulsorSteam()
	{
		Destroy();
	}

	public void Update()
	{
		if (init)
			RunFrame();
	}

	public bool Init(int appId, bool debug)
	{
		CreateSteamPropulsor(appId);
		int result = InitPropulsor();
		// A negative result from the native init quits the application. On success, the debug
		// callback is registered only when it is requested.
		if (result < 0)
		{
			UnityEngine.Application.Quit();
		}
		init = result >= 0;

		if (init)
		{
			if (debug)
				SetDebugCallback(debugCallback);
		}

		return init;
	}

	public void UploadScore(int score)
	{
		if (init)
		{
			UpdateLeaderboard("High Score", score);
			Debug.Log("UploadScore + " + score);
		}
	}

	public void UnlockAchievement(string id)
	{
		if (init)
		{
			SetAchievement(id);
			Debug.Log("SetAchievement" + id);
		}
	}

	public void UpdateStats(string id, int value)
	{
		if (init)
		{
			SetStat(id, value);
		}
	}

	public void UploadStats()
	{
		if (init)
		{
			StoreStats();
		}
	}

	public void Destroy()
	{
		// Guarded by init, so an explicit Destroy followed by the finalizer releases the native
		// side only once.
		if (init)
		{
			DestroyPropulsor();
			init = false;
		}
	}

	public int GetFileSizeFromCloud(string fileName)
	{
		return GetCloudFileSize(fileName);
	}

	public void WriteToCloud(string fileName, byte[] data, int size)
	{
		if (init)
		{
			WriteCloudFile(fileName, data, size);
		}
	}

	public byte[] ReadFromCloud(string fileName, int size)
	{
		byte[] byteArrayResult = null;

		if (init)
		{
			// Allocates an unmanaged buffer of the caller's size and lets the native side fill it.
			// It then copies the readSize bytes reported and frees the buffer. Returns null when
			// not initialized.
			IntPtr result = Marshal.AllocHGlobal(size);

			Debug.Log("READING SAVE FROM STEAM");
			int readSize = ReadCloudFile(fileName, result, size);
			Debug.Log("readSize = " + readSize);
			byteArrayResult = new byte[readSize];
			Marshal.Copy(result, byteArrayResult, 0, readSize);
			Marshal.FreeHGlobal(result);
		}

		return byteArrayResult;
	}
}
