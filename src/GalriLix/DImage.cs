/*
 * Encodes images as JPEG at a chosen quality, into a file or a memory stream, and reports the
 * encoded size in bytes. It also estimates the quality a JPEG was saved with. To do that it walks
 * the byte stream for 0xFF marker pairs, skips length-prefixed segments, and scores each
 * quantization-table segment against the standard luminance or chrominance table. The per-table
 * scores are then averaged over the slots that were seen. The encoding helpers catch any
 * exception, hand its message back through the ref parameter and leave a zero length. A nested
 * class declares the GDI+ file-loading call and turns nonzero status codes into exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace GalriLix
{
	/// <summary>
	/// Contains methods for resizing and analysing images.
	/// </summary>
	public sealed class DImage
	{
		internal const int StartOfFrameBaseline = 0xC0;
		internal const int StartOfFrameExtended = 0xC1;
		internal const int JpegReserved = 0xC8;
		internal const int DefineHuffmanTable = 0xC4;
		internal const int RestartMarkerZero = 0xD0;
		internal const int RestartMarkerOne = 0xD1;
		internal const int StartOfImage = 0xD8;
		internal const int EndOfImage = 0xD9;
		internal const int StartOfScan = 0xDA;
		internal const int DefineRestartInterval = 0xDD;
		internal const int AppMarkerZero = 0xE0;
		internal const int AppMarkerOne = 0xE1;
		internal const int AppMarkerTwo = 0xE2;
		internal const int AppMarkerTwelve = 0xEC;
		internal const int AppMarkerThirteen = 0xED;
		internal const int DefineQuantizationTable = 0xDB;
		internal const int MaxTableLength = 305;

		// Standard JPEG luminance quantization table (JPEG Standard Annex K).
		static readonly uint[] TableLuminance =
		{
			16U, 11U, 10U, 16U, 24U, 40U, 51U, 61U,
			12U, 12U, 14U, 19U, 26U, 58U, 60U, 55U,
			14U, 13U, 16U, 24U, 40U, 57U, 69U, 56U,
			14U, 17U, 22U, 29U, 51U, 87U, 80U, 62U,
			18U, 22U, 37U, 56U, 68U, 109U, 103U, 77U,
			24U, 35U, 55U, 64U, 81U, 104U, 113U, 92U,
			49U, 64U, 78U, 87U, 103U, 121U, 120U, 101U,
			72U, 92U, 95U, 98U, 112U, 100U, 103U, 99U
		};

		// Standard JPEG chrominance quantization table (JPEG Standard Annex K).
		static readonly uint[] TableChrominance =
		{
			17U, 18U, 24U, 47U, 99U, 99U, 99U, 99U,
			18U, 21U, 26U, 66U, 99U, 99U, 99U, 99U,
			24U, 26U, 56U, 99U, 99U, 99U, 99U, 99U,
			47U, 66U, 99U, 99U, 99U, 99U, 99U, 99U,
			99U, 99U, 99U, 99U, 99U, 99U, 99U, 99U,
			99U, 99U, 99U, 99U, 99U, 99U, 99U, 99U,
			99U, 99U, 99U, 99U, 99U, 99U, 99U, 99U,
			99U, 99U, 99U, 99U, 99U, 99U, 99U, 99U
		};

		//	indicates the order in which values are represented
		static readonly uint[] ZigzagTable =
		{
			0U, 1U, 8U, 16U, 9U, 2U, 3U, 10U, 17U, 24U, 32U,
			25U, 18U, 11U, 4U, 5U, 12U, 19U, 26U, 33U, 40U, 48U, 41U,
			34U, 27U, 20U, 13U, 6U, 7U, 14U, 21U, 28U, 35U, 42U, 49U, 56U, 57U,
			50U, 43U, 36U, 29U, 22U, 15U, 23U, 30U, 37U, 44U, 51U, 58U, 59U, 52U,
			45U, 38U, 31U, 39U, 46U, 53U, 60U, 61U, 54U, 47U, 55U, 62U, 63U 
		};

		/// <summary>
		/// Maps the two-bit table id to its reference table: slot 0 is compared with luminance
		/// values, and slots 1 to 3 with chrominance values.
		/// </summary>
		static readonly Dictionary<int, uint[]> QuantizationTables = new Dictionary<int, uint[]>
		{
			{ 0, TableLuminance },
			{ 1, TableChrominance },
			{ 2, TableChrominance },
			{ 3, TableChrominance }
		};

		/// <summary>
		/// Private so the class is used only through its static members.
		/// </summary>
		private DImage()
		{
		}

		/// <summary>
		/// Returns the saved file's length in bytes. On any failure the result stays 0 and msg
		/// receives the exception text; on success msg is left unchanged, so callers detect failure
		/// by a zero result.
		/// </summary>
		internal static double SaveJpegToFile(Image image, string file, int quality, ref string msg)
		{
			ImageCodecInfo encoderInfo;
			EncoderParameters encoderParams;
			FileInfo fileInfo;
			double length = 0;
			try
			{
				ImageFormat format = ImageFormat.Jpeg;
				encoderInfo = FindEncoder(format);
				encoderParams = new EncoderParameters(1);
				encoderParams.Param[0] = new EncoderParameter(Encoder.Quality, quality);
				image.Save(file, encoderInfo, encoderParams);
				fileInfo = new FileInfo(file);
				length = fileInfo.Length;
			}
			catch (Exception x)
			{
				msg = x.Message;
			}
			return length;
		}

		/// <summary>
		/// Divides each side by the square root of area, so the pixel count shrinks by roughly that
		/// factor, rounding to nearest via +.5 and keeping each side at least 1. Example: area 4
		/// with 800x600 gives r = 2 and 400x300.
		/// </summary>
		internal static Size ThumbnailSize(double area, Size size)
		{
			double r = Math.Sqrt(area);
			int w = 0, h = 0;
			w = (int)(size.Width / r + .5);
			h = (int)(size.Height / r + .5);
			w = Math.Max(w, 1);
			h = Math.Max(h, 1);
			return new Size(w, h);
		}

		/// <summary>
		/// Encodes into a throwaway memory stream only to measure the result. A null image returns
		/// 0 without touching msg.
		/// </summary>
		internal static double JpegSizeInBytes(Image image, int quality, ref string msg)
		{
			ImageCodecInfo encoderInfo = null;
			EncoderParameters encoderParams = null;
			double length = 0;
			if (image != null)
			{
				try
				{
					ImageFormat format = ImageFormat.Jpeg;
					encoderParams = new EncoderParameters(1);
					encoderParams.Param[0] = new EncoderParameter(Encoder.Quality, quality);
					encoderInfo = FindEncoder(format);
					using (MemoryStream ms = new MemoryStream())
					{
						image.Save(ms, encoderInfo, encoderParams);
						length = ms.Length;
					}
				}
				catch (Exception x)
				{
					msg = x.Message;
				}
			}
			return length;
		}

		/// <summary>
		/// The stream is returned even when encoding fails, so it may be empty or partly written;
		/// the caller owns it and must dispose it.
		/// </summary>
		internal static MemoryStream ToJpegStream(Image image, int quality, ref string msg)
		{
			ImageCodecInfo encoderInfo = null;
			EncoderParameters encoderParams = null;
			MemoryStream ms = new MemoryStream();
			try
			{
				ImageFormat format = ImageFormat.Jpeg;
				encoderParams = new EncoderParameters(1);
				encoderParams.Param[0] = new EncoderParameter(Encoder.Quality, quality);
				encoderInfo = FindEncoder(format);
				image.Save(ms, encoderInfo, encoderParams);
			}
			catch (Exception x)
			{
				msg = x.Message;
			}
			return ms;
		}

		/// <summary>
		/// Checks every installed encoder against the format GUID. If several match, the last one
		/// wins, and null is returned when none does.
		/// </summary>
		internal static ImageCodecInfo FindEncoder(ImageFormat format)
		{
			ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
			ImageCodecInfo encoderInfo = null;
			for (int j = 0; j < encoders.Length; j++)
			{
				if (encoders[j].FormatID == format.Guid)
				{
					encoderInfo = encoders[j];
				}
			}
			return encoderInfo;
		}

		/// <summary>
		/// Reads the whole file into memory first; a missing or unreadable file throws from
		/// File.ReadAllBytes, since nothing here catches it.
		/// </summary>
		internal static int EstimateJpegQuality(string path)
		{
			// Reads the source file's own tables, so the result reflects the quality it was saved
			// with.
			MemoryStream ms = new MemoryStream(File.ReadAllBytes(path));
			return ParseJpegQuality(ms);
		}

		internal static int ParseJpegQuality(MemoryStream ms)
		{
			byte[] lengthBytes = new byte[2];
			int marker = 0;
			double[] avgs = new double[4];
			// -1 marks a table slot never seen, so AverageQuality averages only the
			// tables present.
			avgs[3] = avgs[2] = avgs[1] = avgs[0] = -1;
			int tableCount = 0;
			ms.Seek(0, SeekOrigin.Begin);
			// The loop ends when ReadByte reports end of stream with -1, or when a quantization
			// segment's length cannot be read.
			while (marker != -1)
			{
				marker = ms.ReadByte();
				// Bytes other than 0xFF are consumed one at a time, so entropy-coded data is
				// stepped through bytewise until a marker pair appears.
				if (marker == 0xFF)
				{
					marker = ms.ReadByte();
					if (marker == DImage.DefineQuantizationTable)
					{
						if (CheckDQT(ms, ref lengthBytes, ref avgs, ref tableCount))
						{
							continue;
						}
						break;
					}
					// Markers with no length field (-1, 0, 1 and 0xD0 to 0xD9) are not skipped
					// over. Any other marker has a big-endian length that counts its own two
					// bytes, so the stream advances by length minus 2; bytes 0x00 0x10 give 16 and
					// a 14-byte skip.
					if (!IsJpegMarker(marker) && ms.Read(lengthBytes, 0, 2) == 2)
					{
						uint segmentLength = (uint)(lengthBytes[0] << 8 | lengthBytes[1]);
						ms.Seek(segmentLength - 2U, SeekOrigin.Current);
					}
				}
			}
			return AverageQuality(avgs);
		}

		static bool CheckDQT(MemoryStream stream, ref byte[] lengthBytes, ref double[] averages, ref int tableCount)
		{
			int tableLength;
			bool highPrecision;
			int tableId;
			if (stream.Read(lengthBytes, 0, 2) != 2)
			{
				return false;
			}
			int tableInfo = stream.ReadByte();
			tableLength = (lengthBytes[0] << 8) | (lengthBytes[1] - 3);
			// A nonzero upper nibble means 16-bit entries, which are read high byte first.
			highPrecision = ((tableInfo & 0xF0) >> 4) != 0;
			// Only the low two bits pick the table slot, so the index always falls in 0..3, the
			// keys of QuantizationTables and the size of averages.
			tableId = tableInfo & 0x03;
			averages[tableId] = DImage.ComputeTableQuality(stream, tableLength, tableId, highPrecision);
			tableCount++;
			return true;
		}

		internal static double ComputeTableQuality(Stream stream, long length, int tableId, bool highPrecision)
		{
			long qc = 0;
			// Reading stops at the segment end or after 64 entries, whichever comes first.
			long end = stream.Position + length;
			double avgQ = 0d;
			uint val;
			bool allOnes = true;
			for (; stream.Position < end && qc < 64; qc++)
			{
				val = (uint)stream.ReadByte();
				if (highPrecision)
				{
					val <<= 8;
					val += (uint)stream.ReadByte();
				}
				allOnes = allOnes && (val == 1);
				// Each entry becomes a percentage of the reference value at the same position; the
				// zigzag table maps stream order to the row-major reference index. A zero entry
				// counts as 999.99. Example: an entry of 8 against a reference of 16 gives 50.
				double percent = val == 0 ? 999.99 : (100 * (double)val) / QuantizationTables[tableId][ZigzagTable[qc]];
				avgQ += percent;
			}
			// If no bytes could be read, qc is 0 and this yields NaN, which
			// AverageQuality then skips because NaN is not >= 0.
			avgQ /= qc;
			return GetQuality(allOnes, avgQ);
		}

		/// <summary>
		/// Inverts the usual quality scaling. An average at or below 100 gives (200 - avg) / 2, so
		/// 50 maps to 75; above 100 it gives 5000 / avg, so 200 maps to 25. A table of all ones
		/// counts as quality 100.
		/// </summary>
		static double GetQuality(bool allOnes, double avgQ)
		{
			double qFactor = 0;
			if (allOnes)
			{
				qFactor = 100;
			}
			else if (avgQ <= 100)
			{
				qFactor = (200 - avgQ) / 2;
			}
			else
			{
				qFactor = (5000 / avgQ);
			}
			return qFactor;
		}

		/// <summary>
		/// True for end of stream, 0, 1 and the range 0xD0 to 0xD9, the values that
		/// ParseJpegQuality treats as having no length field to skip.
		/// </summary>
		internal static bool IsJpegMarker(int marker)
		{
			if (marker == -1 || marker == 0 || marker == 1)
			{
				return true;
			}
			if (marker < RestartMarkerZero)
			{
				return false;
			}
			return marker <= EndOfImage;
		}

		/// <summary>
		/// Sums only non-negative entries, so unseen slots at -1 and NaN scores are ignored. The
		/// mean is truncated toward zero, and the result is 0 when no table was found.
		/// </summary>
		internal static int AverageQuality(double[] averages)
		{
			int count = 0, average = 0;
			double qSum = 0;
			foreach (double avg in averages)
			{
				if (avg >= 0)
				{
					qSum += avg;
					count++;
				}
			}
			if (count > 0)
			{
				average = (int)(qSum / count);
			}
			return average;
		}

		internal static class GdiPlusNative
		{
			internal const int InvalidParameterStatus = 2;
			internal const int InvalidArgumentStatus = 2;
			internal const int InvalidStateStatus = 2;
			internal const int UnknownImageFormatStatus = 13;

			/// <summary>
			/// Looks up message text by GDI+ status code; codes not listed fall back to their
			/// number in ThrowIfStatusFailed.
			/// </summary>
			internal static readonly Dictionary<int, string> StatusMessages = new Dictionary<int, string>
			{
				{ 0, ResourceStrings.LookupString(5797) },
				{ 1, ResourceStrings.LookupString(5704) },
				{ InvalidParameterStatus, ResourceStrings.LookupString(5844) },
				{ 3, ResourceStrings.LookupString(6038) },
				{ 4, ResourceStrings.LookupString(5655) },
				{ 5, ResourceStrings.LookupString(5746) },
				{ 6, ResourceStrings.LookupString(5734) },
				{ 7, ResourceStrings.LookupString(5848) },
				{ 8, ResourceStrings.LookupString(5801) },
				{ 9, ResourceStrings.LookupString(5754) },
				{ 10, ResourceStrings.LookupString(5822) },
				{ 11, ResourceStrings.LookupString(5635) },
				{ 12, ResourceStrings.LookupString(5726) },
				{ UnknownImageFormatStatus, ResourceStrings.LookupString(5882) },
				{ 17, ResourceStrings.LookupString(5682) },
				{ 18, ResourceStrings.LookupString(5871) }
			};

			[DllImport("gdiplus.dll", EntryPoint = "GdipLoadImageFromFile", ExactSpelling = true, CharSet = CharSet.Unicode)]
			internal static extern int GdipLoadImageFromFile(string fileName, out IntPtr image);

			/// <summary>
			/// Status 0 is success. Any other value throws InvalidOperationException, with the
			/// looked-up message and the caller's context formatted into it.
			/// </summary>
			internal static void ThrowIfStatusFailed(int status, string context)
			{
				if (status != 0)
				{
					string message;
					if (StatusMessages.ContainsKey(status))
					{
						message = StatusMessages[status];
					}
					else
					{
						message = status.ToString();
					}
					throw new InvalidOperationException(string.Format(ResourceStrings.LookupString(5472), message, context));
				}
			}
		}
	}
}
