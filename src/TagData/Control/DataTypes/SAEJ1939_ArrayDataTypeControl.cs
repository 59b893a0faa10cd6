using System;
using System.ComponentModel;
using System.Windows.Forms;

using BradeVel.BaseClasses.EditDriver;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Control.DataTypes;
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.Drivers.SAEJ1939;
using BradeVel.BaseClasses.EditDriver.TagData.Control.DataGridViewElements;

namespace BradeVel.Drivers.SAEJ1939.TagData.Control.DataTypes
{
	using Control = System.Windows.Forms.Control;
	/// <summary>
	/// Control that provides for the entry of information for an ARRAY data type
	/// </summary>
	public class SAEJ1939_ArrayDataTypeControl : ArrayDataTypeControl
	{
		
		private const int SAEJ1939_ARRAY_DIMENSIONS = 1;
		private const int SAEJ1939_ARRAY_MIN_BOUNDS_VALUE = Int32.MinValue;
		private const int SAEJ1939_ARRAY_MAX_BOUNDS_VALUE = Int32.MaxValue;
		
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// cleans up any resources being used
		/// </summary>
		/// <param name="disposing"></param>
		/// <remarks></remarks>
		protected override void Dispose( bool disposing ){
			if( disposing && (components != null) ){
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Required method for Designer support
		/// </summary>
		/// <remarks>
		/// do not modify. 
		/// </remarks>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}


		/// <summary>
		/// New
		/// </summary>
		/// <param name="parent"></param>
		/// <remarks>
		/// constructor
		/// </remarks>
		public SAEJ1939_ArrayDataTypeControl(EditDataTypeControl parent): base(parent)
		{
			InitializeComponent();
			MaxDimension = SAEJ1939_ARRAY_DIMENSIONS; // Allow only single dimension arrays
			SetArrayBoundries();
		}

		/// <summary>
		/// New
		/// </summary>
		/// <remarks>
		/// constructor
		/// </remarks>
		public SAEJ1939_ArrayDataTypeControl() : base(null)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Code need to be added somewhere
		/// The code is duplicated for ease of understanding
		/// 
		/// Call this method in constructor
		/// </summary>
		/// <remarks></remarks>
		protected void SetArrayBoundries()
		{
			DataGridView dgv = (DataGridView)ControlGet("dgvArrayScale");
			
			if( dgv != null ){
				DGVNumericUpDownColumn startColumn = dgv.Columns[0] as DGVNumericUpDownColumn;
				if( startColumn != null ){
					// Change minimum and maximum value property of numericupdown for start index.
					startColumn.Minimum = SAEJ1939_ARRAY_MIN_BOUNDS_VALUE;
					startColumn.Maximum = SAEJ1939_ARRAY_MAX_BOUNDS_VALUE;
				}
			
				DGVNumericUpDownColumn endColumn = dgv.Columns[1] as DGVNumericUpDownColumn;
				if ( endColumn != null ){
					// Change minimum and maximum value property of numericupdown for end index.
					endColumn.Minimum = SAEJ1939_ARRAY_MIN_BOUNDS_VALUE;
					endColumn.Maximum = SAEJ1939_ARRAY_MAX_BOUNDS_VALUE;
				}
			}
		}

		/// <summary>
		/// Code need to be added somewhere
		/// The code is duplicated for ease of understanding
		/// 
		/// Call this method in "ControlGet" method.
		/// </summary>
		/// <param name="strName"></param>
		/// <returns></returns>
		protected Control ControlGet(string strName)
		{
			return ControlGetHelper(this.Controls, strName);
		}
		
		/// <summary>
		/// Code need to be added somewhere
		/// The code is duplicated for ease of understanding
		/// 
		/// Call this method in "ControlGet" method.
		/// </summary>
		/// <remarks></remarks>
		protected Control ControlGetHelper(System.Windows.Forms.Control.ControlCollection ctls, string strName)
		{
			for (int i = 0; i < ctls.Count; i++){
				Control ctl = ControlGetHelper(ctls[i].Controls, strName);
				if( ctl != null ){
					return ctl;
				}
				if( ctls[i].Name == strName){
					return ctls[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Code need to be added somewhere
		/// The code is duplicated for ease of understanding
		/// 
		/// Call this method in ".Root" method.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private bool ContainsStructure(TagDataType type)
		{
			if (type == null){
				return false;
			}
		
			if (type.Type == (uint)TagDataType.TYPE.ARRAY){
				// Check whether it points to a structure
				return ContainsStructure(TagFile.GetDataType(((ArrayInfo)type.SubInfo).BaseTypeName));
			} else if (type.Type == (uint)TagDataType.TYPE.STRUCTURE){
				// is a structure
				return true;
			} else{
				// is not a structure
				return false;
			}
		}
	
	}
}
