/*
 * Three serializable wrappers that keep their value as a string: GuidEX creates a new GUID text
 * when given none, and BoolEx treats null or an empty string as unset.
 */
using System;

namespace SelsaRo.U8.HR.Common.DataType
{
	/// <summary>
	/// 字符串值
	/// </summary>
	[Serializable]
	public class StringEX
	{
		private string _Value;

		public StringEX(string value)
		{
			_Value = value;
		}

		public override string ToString()
		{
			return _Value;
		}
	}

	/// <summary>
	/// 主键值(Guid)，不给值时新建一个
	/// </summary>
	[Serializable]
	public class GuidEX
	{
		private string _Value;

		public GuidEX()
		{
			_Value = Guid.NewGuid().ToString();
		}

		public GuidEX(string value)
		{
			// The text is stored without checking that it is a GUID, and null gives a null Value.
			_Value = value;
		}

		public string Value
		{
			get { return _Value; }
		}
	}

	/// <summary>
	/// 布尔值，以字符串("True"/"False")存放，空串或null为空值
	/// </summary>
	[Serializable]
	public class BoolEx
	{
		private string _Value;

		public BoolEx()
		{
		}

		public BoolEx(bool value)
		{
			_Value = value.ToString();
		}

		public BoolEx(string value)
		{
			// Any string is kept as given, so text other than "True"/"False" is accepted, and
			// IsNull is false for it.
			_Value = value;
		}

		public string Value
		{
			get { return _Value; }
			set { _Value = value; }
		}

		public bool IsNull
		{
			get { return _Value == null || _Value == ""; }
		}
	}
}
