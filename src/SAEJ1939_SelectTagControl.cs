using System;
using System.Collections;
using System.Windows.Forms;

using BradeVel.Drivers.SAEJ1939.TagData;
using BradeVel.Drivers.SAEJ1939.TagData.Control;
using BradeVel.Drivers.SAEJ1939.TagData.Form;
using BradeVel.BaseClasses.EditDriver;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Form;


namespace BradeVel.Drivers.SAEJ1939
{
    /// <summary>
    /// 드라이버 Tag 추가 편집 페이지의 기본 클래스입니다.
    /// </summary>
    public partial class SAEJ1939_SelectTagControl : SelectTagControl
    {
        #region  1. 생성자
        //========================================
        // 1. 생성자
        //========================================
        /// <summary>
        /// SAEJ1939_SelectTagControl의 기본 생성자입니다.
        /// </summary>
        public SAEJ1939_SelectTagControl( )
        {
            InitializeComponent( );
        }
        #endregion
        #region 2.  Properties
        //====================================================
        // 2.1   UseTag
        //====================================================
        /// <summary>
        /// Tag 데이터를 사용 여부를 설정하거나 구합니다.
        /// </summary>
        public bool UseTag
        {
            get
            {
                return _UseTagData.Checked;
            }
            set
            {
                _UseTagData.Checked = value;
            }
        }
        #endregion
        #region  Overrides
        //========================================
        // 3.1   New_TagMainInfoForm
        // 3.2   New_TagMainListControl
        //========================================
        /// <summary>
        /// 태그 리스트를 표시하는 컨트롤을 생성합니다.
        /// 상속해서 관련 드라이버의 디버깅 컨트롤을 리턴하도록 합니다.
        /// </summary>
        /// <returns>태그 리스트를 표시하는 컨트롤 객체를 리턴힙니다.</returns>
        protected override TagMainInfoControl NewTagMainListContol()
        {
            return new SAEJ1939_TagMainInfoControl( );
        }
        /// <summary>
        /// 태그 정보를 갱신하는 대화상자를 생성합니다.
        /// 상속해서 관련 드라이버의 디버깅 컨트롤을 리턴하도록 합니다.
        /// </summary>
        /// <returns>태그 정보를 갱신하는 대화상자를 생성합니다</returns>
        protected override TagMainInfoForm NewTagMainInfoForm()
        {
            return new SAEJ1939_TagMainInfoForm( );
        }

        //========================================
        // 4.1   NewClick
        // 4.2   EditClick
        //========================================
        /// <summary>
        /// 새 태그 생성
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void EditClick( object sender, System.EventArgs e )
        {
            if ( this._DrvTagData == null || this._DrvTagData.TagFiles.Count==0)
            {
                _InitModel = 0xffff;                
                base.NewClick( sender, e );
            }
            else
            {
                base.EditClick( sender, e );
            }     
            
            UpdateDPRAMSize();
        }
                 
        public void UpdateDPRAMSize()
        {
            SAEJ1939_TagFile tagFile = (SAEJ1939_TagFile)GetTagFile( this._SelectedTagDataList.Text );
            if( tagFile != null )
            {
                ushort nSize = tagFile.CalculateDRAMDataSize( );
                int percent = ( nSize * 100 ) / 16384;
                this.tbMemory.Text = percent.ToString( );
            }
        }

        protected override void UpdatePanel( )
        {
            this._UseTagData.Checked = true;
            this._NewButton.Enabled = false;
            this._EditButton.Enabled = true;
            this._UseTagData.Visible = false;
            this._NewButton.Visible = false;
            this._SelectedTagDataList.Visible = false;
            this._TagDataGroupBox.Text = "";
            this.SetViewMode( );
        }

        //====================================================
        // 3.4   CreateNewTagDataName
        //-----------------------------------------
        /// <summary>
        /// 새로운 태그 데이터 이름을 생성합니다
        /// 1 ~ _MaxTagCount 범위에 있는 데이터 추가할 수 있는 정보를 얻은 후,
        /// 기존 태그에 존재하지 않는 이름을 생성해서 리턴합니다.
        /// 데이터를 추가할 수 없는 것은 빈문자열을 리턴합니다.
        /// <para>파생클래스에서 재정의하여  새로운 TAG 이름을 생성할 수도 있습니다.</para>
        /// </summary>
        /// <returns>생성된 태그이름. 생성되지 않을 경우 빈문자열을 리턴함</returns>
        //----------------------------------------
        protected override string CreateNewTagDataName( )
        {
            for ( int i = 1; i <= _MaxTagCount; i++ )
            {
                string sNew = string.Format( "PGNData{0:00}", i );
                IDictionaryEnumerator myEnumerator = this._DrvTagData.TagFiles.GetEnumerator( );
                bool bExist = false;
                while ( myEnumerator.MoveNext( ) )
                {
                    TagFile tagFile = (TagFile)myEnumerator.Value;
                    if ( tagFile.Name.ToUpper( ) == sNew.ToUpper( ) )
                    {
                        bExist = true;
                        break;
                    }
                }

                if ( !bExist )
                {
                    return sNew;
                }
            }
            return string.Empty;
        }
        #endregion
        #region 5. 함수 메소드
        /// <summary>
        /// Tag 폴더의 TAG 화일을 파일로 저장합니다.
        /// </summary>
        public override uint SaveTagFile( )
        {
            byte[] pDriverExtraTagData;
            SAEJ1939_TagFile tagFile = (SAEJ1939_TagFile)this.GetTagFile( this._SelectedTagDataList.Text );
            if( tagFile != null )
            {
                tagFile.CreateDriverExtraTagData( out pDriverExtraTagData);
                _DrvProp.ExtraTagManager.SetDriverExtraTagData( this._MyPlcCode, pDriverExtraTagData );
            }            

            return _DrvProp.TagManager.SetDriverTagData( this._DrvTagData );   
        }
        #endregion


        //#########################################
        //   TagDialogClosed Delegate
        //-----------------------------------
        /// <summary>
        /// TagDialogClosed Delegate
        /// </summary>
        //-----------------------------------
        public delegate void TagDialogClosedDelegate( object sender, System.EventArgs e );
                          
    }   // class SAEJ1939_SelectTagControl
}
