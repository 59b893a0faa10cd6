/*
 * Customizes the base data-type editor for SAEJ1939 tags. The type list is filled from the tag
 * file's supported user-defined base types, skipping ArrayString. Type creation sends the PGN type
 * ID to an initialized structure editor, gives text and array types driver-specific editors, and
 * leaves every other ID to the base factory. The name box follows the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver;
using BradeVel.BaseClasses.EditDriver.Def;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Form;
using BradeVel.BaseClasses.EditDriver.TagData.Control.DataTypes;
using BradeVel.Drivers.SAEJ1939.TagData.Control.DataTypes;

namespace BradeVel.Drivers.SAEJ1939.TagData.Control
{
    public class SAEJ1939_EditDataTypeControl
        : EditDataTypeControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Releases the designer container when disposing from code, then lets the base class
        /// release its own resources.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SAEJ1939_EditDataTypeControl ) );
            this.SuspendLayout();
            // 
            // _DataTypeSelectList
            // 
            resources.ApplyResources( this._DataTypeSelectList, "_DataTypeSelectList" );
            // 
            // SAEJ1939_EditDataTypeControl
            // 
            this.Name = "SAEJ1939_EditDataTypeControl";

            this.ResumeLayout( false );
            this.PerformLayout();
        }

        /// <summary>
        /// The base constructor runs first, so _DataTypeSelectList already exists when
        /// InitializeComponent applies its resources.
        /// </summary>
        public SAEJ1939_EditDataTypeControl()
            : base()
        {
            InitializeComponent();
        }

        protected override BaseDataTypeControl CreateDataTypeControl( TypeID id )
        {
            if( id == SAEJ1939_TagFile.PGNTagDataTypeID )
            {

                // Built through the virtual factory so a subclass can supply another editor; a
                // null result is returned without Initialize being called.
                BaseDataTypeControl dtc = null;
                dtc = CreatePGNDataTypeControl();
                if( dtc != null )
                {
                    dtc.Initialize();
                }
                return dtc;
            }
            else
            {
                return base.CreateDataTypeControl( id );
            }
        }

        /// <summary>
        /// SAEJ1939专用的文本型数据类型控件
        /// </summary>
        protected override StringDataTypeControl CreateStringDataTypeControl()
        {
            return new SAEJ1939_StringDataTypeControl( this );
        }

        /// <summary>
        /// SAEJ1939专用数组数据类型编辑控件
        /// </summary>
        protected override ArrayDataTypeControl CreateArrayDataTypeControl()
        {
            return new SAEJ1939_ArrayDataTypeControl( this );
        }


        /// <summary>
        /// SAEJ1939专用PGN数据类型编辑控件
        /// </summary>
        protected virtual SAEJ1939_StructureDataType CreatePGNDataTypeControl()
        {
            return new SAEJ1939_StructureDataType( this );
        }

        /// <summary>
        /// 设置数据类型名称
        /// </summary>
        public virtual void SetDataTypeName( string DataTypeName )
        {
            _DataTypeName.Text = DataTypeName;
        }

        protected override void SelectDataTypeSelectList( TypeID id )
        {
            // Bool is shown as the PGN entry, so a Bool type selects the same row as the PGN type
            // ID.
            if( id == TypeID.Bool )
            {
                id = SAEJ1939_TagFile.PGNTagDataTypeID;
            }
            // The loop keeps the last matching row and falls back to row 0 when nothing matches;
            // for example, items [X, PGN, Y] with id Bool give index 1.
            int index = 0;
            for( int i = 0; i < _DataTypeSelectList.Items.Count; i++ )
            {
                DataTypeItem item = _DataTypeSelectList.Items[i] as DataTypeItem;
                if( item != null && item.TypeID == id )
                {
                    index = i;
                }
            }
            _DataTypeSelectList.SelectedIndex = index;
        }

        protected override void InitializeDataTypeSelectList()
        {
            _DataTypeSelectList.Items.Clear();
            List<TagDataType.TypeID> idList = TagFile.GetSupportedUserDefinedBasementTypeIDs();
            foreach( TagDataType.TypeID id in idList )
            {
                // ArrayString is left out of the list, so it cannot be picked from this control.
                if( id != TagDataType.TypeID.ArrayString )
                {
                    _DataTypeSelectList.Items.Add( new DataTypeItem( id ) );
                }
            }
        }

        protected override void DataTypeSelectListSelectedIndexChanged( object sender, EventArgs e )
        {
            base.DataTypeSelectListSelectedIndexChanged( sender, e );
            {
                // Row 0 is the first ID returned by the tag file and locks the name box; when
                // CanEdit is false the else branch leaves the box's enabled state unchanged.
                if(_DataTypeSelectList.SelectedIndex == 0)
                {
                    _DataTypeName.Enabled = false;
                }
                else
                {
                    if(CanEdit)
                    {
                        _DataTypeName.Enabled = true;
                    }
                }
            }
        }
    }
}
