/*
 * Declares three Unity property attributes for fields: a marker carrying no data, one carrying
 * tooltip text, and one carrying tooltip text with a minimum and maximum.
 */
using UnityEngine;

public class AdvertiserOptInAttribute : PropertyAttribute{
}

public class RangedTooltipAttribute : PropertyAttribute {
	public readonly float min;
	public readonly float max;
	public readonly string text;
	
	public RangedTooltipAttribute(string text, float min, float max) {
		this.text = text;
		this.min = min;
		this.max = max;
	}
}


public class TooltipAttribute : PropertyAttribute {
	public readonly string text;

	public TooltipAttribute(string text) {
		this.text = text;
	}
}
