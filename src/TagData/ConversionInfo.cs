using System;
using BradeVel.BaseClasses.EditDriver.TagData;

namespace BradeVel.Drivers.SAEJ1939.TagData
{
	/// <summary>
	/// Bảng thông tin chuyển đổi ký tự điều khiển
	/// </summary>
	public class ConversionInfo
	{
		/// <summary>
		/// Kích thước byts của bảng thông tin chuyển đổi
		/// </summary>
		public const uint SIZE = 24;

		/// <summary>
		/// Thông tin chuyển đổi có hoạt không ?
		/// </summary>
		public bool Enabled;

		/// <summary>
		/// Có phải chuyển đổi kiểu dấu phẩy hay không ?
		/// </summary>
		public bool FloatType;

		/// <summary>
		/// Hệ số chuyển đổi kiểu Nguyên
		/// </summary>
		public int ScalingB;

		/// <summary>
		/// Độ lệch kiểu Nguyên
		/// </summary>
		public int OffsetB;

		/// <summary>
		/// Giá trị min của dữ liệu sau chuyển đổi của kiểu Nguyên
		/// </summary>
		public int RangeMinB;

		/// <summary>
		/// Giá trị max của dữ liệu sau chuyển đổi của kiểu Nguyên
		/// </summary>
		public int RangeMaxB;

		/// <summary>
		/// Hệ số chuyển đổi kiểu Dấu phẩy động
		/// </summary>
		public float ScalingF;

		/// <summary>
		/// Độ lệch kiểu kiểu Dấu phẩy động
		/// </summary>
		public float OffsetF;

		/// <summary>
		/// Giá trị Min của dữ liệu sau chuyển đổi của kiểu Dấu phẩy động
		/// </summary>
		public float RangeMinF;

		/// <summary>
		/// Giá trị Max của dữ liệu sau chuyển đổi của kiểu Dấu phẩy động
		/// </summary>
		public float RangeMaxF;

		/// <summary>
		/// Loại dữ liệu gốc
		/// </summary>
		public ushort RawDataType;

		/// <summary>
		/// Loại dữ liệu sau chuyển đổi
		/// </summary>
		public ushort ScaledDataType;

		#region Hàm tạo

		/// <summary>
		/// Create an object for transform data.
		/// </summary>
		public ConversionInfo()
		{
			this.Initialize(TagDataType.TypeID.UByteArray);
		}
		public ConversionInfo(TagDataType.TypeID DataType)
		{
			this.Initialize(DataType);
		}
		#endregion

		#region Chức năng lập

		/// <summary>
		/// Chức năng lập
		/// </summary>
		/// <param name="DataType">Loại dữ liệu</param>
		public virtual void Initialize(TagDataType.TypeID DataType)
		{
			//Mặc định
			this.Enabled = false;
			this.ScalingF = 1.0F;
			this.OffsetF = 0.0F;
			this.ScalingB = 1;
			this.OffsetB = 0;
			this.RawDataType = (ushort)DataType;
			this.ScaledDataType = this.RawDataType;
			this.FloatType = false;

			//Lập cho thích hợp
			switch (DataType) {
				case TagDataType.TypeID.UByte:
				case TagDataType.TypeID.UByteArray:
					this.RangeMinB = 0;
					this.RangeMaxB = 0xff;
					break;
				case TagDataType.TypeID.Byte:
					this.RangeMinB = -0x80;
					this.RangeMaxB = 0x7f;
					break;

				case TagDataType.TypeID.UWord:
				case TagDataType.TypeID.UWordArray:
					this.RangeMinB = 0;
					this.RangeMaxB = 0xffff;
					break;
				case TagDataType.TypeID.Word:
					this.RangeMinB = -0x8000;
					this.RangeMaxB = 0x7fff;
					break;

				case TagDataType.TypeID.ULong:
				case TagDataType.TypeID.ULongArray:
					this.RangeMinB = 0;
					this.RangeMaxB = -1;
					break;
				case TagDataType.TypeID.Long:
					this.RangeMinB = int.MinValue;
					this.RangeMaxB = int.MaxValue;
					break;
				case TagDataType.TypeID.Float:
					this.RangeMinF = float.MinValue;
					this.RangeMaxF = float.MaxValue;
					this.FloatType = true;
					break;

				default:
					System.Diagnostics.Debug.Assert(DataType != TagDataType.TypeID.BIN);
					this.RangeMinB = 0; //Byte
					this.RangeMaxB = 0xff;
					this.RawDataType = (ushort)TagDataType.TypeID.UByteArray;
					this.ScaledDataType = this.RawDataType;
					break;
			}
		}
		#endregion

		/// <summary>
		/// Cập nhật kiểu dữ liệu khi chuyển đổi
		/// </summary>
		/// <param name="strScalingFactor">Hệ số chuyển đổi dưới dạng chuổi ký tự</param>
		/// <param name="strOffset">Độ lệch dưới dạng chuổi ký tự</param>
		public virtual bool UpdateScaledDataType(string strScalingFactor, string strOffset)
		{
			return this.UpdateScaledDataType(strScalingFactor, strOffset, null, null);
		}

		/// <summary>
		/// Cập nhật giá trị min max cũng như kiểu dữ liệu 
		/// </summary>
		/// <param name="strScalingFactor">Hệ số chuyển đổi dưới dạng chuổi ký tự</param>
		/// <param name="strOffset">Độ lệch dưới dạng chuổi ký tự</param>
		/// <param name="strRangeMin">Giá trị min dưới dạng chuổi ký tự</param>
		/// <param name="strRangeMax">Giá trị max dưới dạng chuổi ký tự</param>
		public virtual bool UpdateScaledDataType(string strScalingFactor, string strOffset, string strRangeMin, string strRangeMax)
		{
			this.ScaledDataType = this.RawDataType;
			TagDataType.TypeID nScale_Type = this.GetDataTypeFromString(strScalingFactor);
			TagDataType.TypeID nOffset_Type = this.GetDataTypeFromString(strOffset);

			if (nScale_Type == TagDataType.TypeID.BIN | nOffset_Type == TagDataType.TypeID.BIN) {
				return false; //Kiểu dữ liệu chuyển đổi không phù hợp
			}

			//Nếu kiểu dữ liệu gốc là Dấu phẩy hoặc kiểu chuyển đổi là kiểu dấu phẩy
			if (this.RawDataType == (ushort)TagDataType.TypeID.Float | nScale_Type == TagDataType.TypeID.Float | nOffset_Type == TagDataType.TypeID.Float) {
				//Chuyển đổi kiểu Dấu phẩy
				//Lấy giá trị chuyển đổi
				if (float.TryParse(strScalingFactor, out this.ScalingF) == false) {
					return false;
				}
				//Lấy độ lệch
				if (float.TryParse(strOffset, out this.OffsetF) == false) {
					return false;
				}
				this.ScaledDataType = (ushort)TagDataType.TypeID.Float;

				//Min, Max
				if (strRangeMin != null) {
					if (float.TryParse(strRangeMin, out this.RangeMinF) == false) {
						return false;
					}
				} else {
					this.RangeMinF = float.MinValue;
				}
				if (strRangeMax != null) {
					if (float.TryParse(strRangeMax, out this.RangeMaxF) == false) {
						return false;
					}
				} else {
					this.RangeMaxF = float.MaxValue;
				}

				this.FloatType = true;
				return true;
			}
			//Lấy giá trị chuyển đổi
			if (int.TryParse(strScalingFactor, out this.ScalingB) == false) {
				return false;
			}
			//Lấy độ lệch
			if (int.TryParse(strOffset, out this.OffsetB) == false) {
				return false;
			}

			//Xác định kiểu dữ liệu sau chuyển đổi theo kiểu gốc
			long nScaledMin, nScaledMax; //Tính phạm vi giá trị sau chuyển đổi
			switch ((TagDataType.TypeID)this.RawDataType) {
				case TagDataType.TypeID.ULong:
				case TagDataType.TypeID.ULongArray:
					nScaledMin = uint.MinValue;
					nScaledMax = uint.MaxValue;
					break;

				case TagDataType.TypeID.Long:
					nScaledMin = int.MinValue;
					nScaledMax = int.MaxValue;
					break;

				case TagDataType.TypeID.UWord:
				case TagDataType.TypeID.UWordArray:
					nScaledMin = ushort.MinValue;
					nScaledMax = ushort.MaxValue;
					break;

				case TagDataType.TypeID.Word:
					nScaledMin = short.MinValue;
					nScaledMax = short.MaxValue;
					break;

				case TagDataType.TypeID.UByte:
				case TagDataType.TypeID.UByteArray:
					nScaledMin = byte.MinValue;
					nScaledMax = byte.MaxValue;
					break;

				case TagDataType.TypeID.Byte:
					nScaledMin = sbyte.MinValue;
					nScaledMax = sbyte.MaxValue;
					break;

				default:
					return false; //Không đúng kiểu dữ liệu
			}

			//Tính phạm vi giá trị sau chuyển đổi
			nScaledMin = (nScaledMin * this.ScalingB) + this.OffsetB;
			nScaledMax = (nScaledMax * this.ScalingB) + this.OffsetB;
			if (nScaledMin > nScaledMax) {
				long nSwap = nScaledMin;
				nScaledMin = nScaledMax;
				nScaledMax = nSwap;
			}

			//Tìm kiểu dữ liệu đáp ứng được phạm vi giá trị sau chuyển đổi
			if (nScaledMin < 0 | nScaledMax < 0) { //Chạm đến giá trị âm
				if (nScaledMin >= sbyte.MinValue & nScaledMax <= sbyte.MaxValue) {
					this.ScaledDataType = (ushort)TagDataType.TypeID.Byte;
				} else {
					if (nScaledMin >= short.MinValue & nScaledMax <= short.MaxValue) {
						this.ScaledDataType = (ushort)TagDataType.TypeID.Word;
					} else {
						if (nScaledMin >= int.MinValue & nScaledMax <= int.MaxValue) {
							this.ScaledDataType = (ushort)TagDataType.TypeID.Long;
						} else {
							return false;
						}
					}
				}
			} else {//Phạm vi giá trị nguyên dương
				if (nScaledMin >= 0 & nScaledMax <= 0xff) {
					this.ScaledDataType = (ushort)TagDataType.TypeID.UByte;
				} else {
					if (nScaledMin >= 0 & nScaledMax <= ushort.MaxValue) {
						this.ScaledDataType = (ushort)TagDataType.TypeID.UWord;
					} else {
						if (nScaledMin >= 0 & nScaledMax <= uint.MaxValue) {
							this.ScaledDataType = (ushort)TagDataType.TypeID.ULong;
						} else {
							return false;
						}
					}
				}
			}

			//Min, Max
			if (strRangeMin != null) {
				if (int.TryParse(strRangeMin, out this.RangeMinB) == false) {
					return false;
				}
			} else {
				this.RangeMinB = int.MinValue;
			}
			if (strRangeMax != null) {
				if (int.TryParse(strRangeMax, out this.RangeMaxB) == false) {
					return false;
				}
			} else {
				this.RangeMaxB = int.MaxValue;
			}

			this.FloatType = false;
			return true;
		}

		/// <summary>
		/// Trả về kiểu dữ liệu được phân tích từ chuổi ký tự
		/// </summary>
		/// <param name="strNumber">Chuổi ký tự</param>
		public virtual TagDataType.TypeID GetDataTypeFromString(string strNumber)
		{
			long wValue = 0;
			sbyte sbValue = 0;
			byte bValue = 0;
			short wwValue = 0;
			ushort uwValue = 0;
			int llValue = 0;
			uint ulValue = 0;
			float rfValue = 0.0F;

			if (long.TryParse(strNumber, out wValue) == true) { //Là số nguyên
				if (sbyte.TryParse(strNumber, out sbValue) == true) {
					return TagDataType.TypeID.Byte;
				}
				if (byte.TryParse(strNumber, out bValue) == true) {
					return TagDataType.TypeID.UByte;
				}
				if (short.TryParse(strNumber, out wwValue) == true) {
					return TagDataType.TypeID.Word;
				}
				if (ushort.TryParse(strNumber, out uwValue) == true) {
					return TagDataType.TypeID.UWord;
				}

				if (int.TryParse(strNumber, out llValue) == true) {
					return TagDataType.TypeID.Long;
				}
				if (uint.TryParse(strNumber, out ulValue) == true) {
					return TagDataType.TypeID.ULong;
				}
			}
			if (float.TryParse(strNumber, out rfValue) == true) {
				return TagDataType.TypeID.Float;
			}
			return TagDataType.TypeID.BIN; //Không xác định được, trả về kiểu BIN
		}

		/// <summary>
		/// Tạo bản copy
		/// </summary>
		public virtual ConversionInfo Clone()
		{
			ConversionInfo item = new ConversionInfo();
			item.Enabled = this.Enabled;
			item.FloatType = this.FloatType;
			item.OffsetB = this.OffsetB;
			item.OffsetF = this.OffsetF;
			item.RangeMaxB = this.RangeMaxB;
			item.RangeMaxF = this.RangeMaxF;
			item.RangeMinB = this.RangeMinB;
			item.RangeMinF = this.RangeMinF;
			item.RawDataType = this.RawDataType;
			item.ScaledDataType = this.ScaledDataType;
			item.ScalingB = this.ScalingB;
			item.ScalingF = this.ScalingF;
			return item;
		}
	}
}
