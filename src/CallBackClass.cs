/*
 * Carries one badge-count report: the tab category, whether it counts new or gift items, the count
 * itself, and a repaint flag.
 */
using System;

public class CallBackClass
{
	public enum CategoryType{EventTab, AchieveTab, Greeting, Dating, Occasion}
	public enum ValueType{New, Gift}

	public CategoryType categoryType;
	public ValueType valueType;
	public int value;
	public bool repaint;

	public CallBackClass(CategoryType _categoryType, ValueType _valueType, int _value, bool _repaint = false)
	{
		categoryType = _categoryType;
		valueType = _valueType;
		value = _value;
		repaint = _repaint;
	}
}
