using UnityEngine;

/// <summary>
/// Layers that decide what HybridInput can hit. HybridInput raycasts layer 0 (Default), and layer
/// 8 as well while a zoomup is open; 2 is Unity's Ignore Raycast. Objects inside a close-up use 8
/// as their clickable layer, everything else uses 0.
/// </summary>
public static class Layer
{
	// Data ----------------------------------------------------------------------

	private const int s_default = 0;
	private const int s_ignoreRaycast = 2;
	private const int s_zoomup = 8;

	/// <summary>
	/// Root object that holds the zoomups of a scene.
	/// </summary>
	private const string s_zoomupRootName = "Zoomups";

	// Methods -------------------------------------------------------------------

	/// <summary>
	/// Bit mask of the given layers, e.g. Mask(0, 8) is 0x101.
	/// </summary>
	public static int Mask(params int[] layers)
	{
		int mask = 0;
		foreach (int layer in layers)
		{
			mask |= 1 << layer;
		}
		return mask;
	}

	/// <summary>
	/// Puts the object and every object below it on the layer.
	/// </summary>
	public static void SetLayerRecursive(GameObject go, int layer)
	{
		if (go == null)
		{
			return;
		}

		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayerRecursive(child.gameObject, layer);
		}
	}

	/// <summary>
	/// The layer on which the object can be clicked: 8 inside a zoomup, 0 elsewhere.
	/// </summary>
	public static int GetDefault(GameObject go)
	{
		return IsInZoomup(go) ? s_zoomup : s_default;
	}

	/// <summary>
	/// The layer on which the object cannot be clicked. Ignore Raycast also counts as disabled for
	/// a node's back hotspot (BackButton).
	/// </summary>
	public static int GetIgnore(GameObject go)
	{
		return s_ignoreRaycast;
	}

	/// <summary>
	/// True when the object is on one of the layers HybridInput raycasts.
	/// </summary>
	public static bool IsInputLayer(GameObject go)
	{
		return go.layer == s_default || go.layer == s_zoomup;
	}

	/// <summary>
	/// An object belongs to a close-up when it or one of its parents is a Zoomup, or when its root
	/// is the "Zoomups" object.
	/// </summary>
	private static bool IsInZoomup(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			if (t.GetComponent<Zoomup>() != null)
			{
				return true;
			}
			if (t.parent == null && t.name == s_zoomupRootName)
			{
				return true;
			}
		}
		return false;
	}
}
