namespace torneTec.MeasurementConfiguration.Control
{
	/// <summary>
	/// Properties of a CheckBox object that can be modified
	/// </summary>
	internal enum CheckBoxProperty
	{
		/// <summary>
		/// The Checked property
		/// </summary>
		propChecked,
		/// <summary>
		/// The Enabled property
		/// </summary>
		propEnabled,
		/// <summary>
		/// The ToolTip property
		/// </summary>
		propToolTip
	}
}
