using System;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using QCAP.NET.X64;
using Xunit;

namespace Colposcopy.Tests
{
	// 006 QCAP.NET.X64 (JOBS.md Q1): the DICOM result callbacks of the _192 (UTF-16) kind take the
	// native library's wide-character text whole, as the native side hands it to the function pointer.
	public class Part006QcapTests
	{
		// What the native library does: a call through the function pointer with a UTF-16 string.
		static readonly Func<IntPtr, IntPtr, uint> s_native = NativeCall();

		static Func<IntPtr, IntPtr, uint> NativeCall()
		{
			var m = new DynamicMethod("native", typeof(uint), new[] { typeof(IntPtr), typeof(IntPtr) }, typeof(Part006QcapTests).Module);
			ILGenerator il = m.GetILGenerator();
			il.Emit(OpCodes.Ldc_I8, 1L);
			il.Emit(OpCodes.Ldarg_1);
			il.Emit(OpCodes.Ldc_I4_0);
			il.Emit(OpCodes.Ldc_I8, 0L);
			il.Emit(OpCodes.Ldarg_0);
			il.EmitCalli(OpCodes.Calli, CallingConvention.StdCall, typeof(uint), new[] { typeof(ulong), typeof(IntPtr), typeof(uint), typeof(ulong) });
			il.Emit(OpCodes.Ret);
			return (Func<IntPtr, IntPtr, uint>)m.CreateDelegate(typeof(Func<IntPtr, IntPtr, uint>));
		}

		static string Deliver<T>(Func<Action<string>, T> make, string text) where T : Delegate
		{
			string got = null;
			T callback = make(s => got = s);
			IntPtr wide = Marshal.StringToHGlobalUni(text);
			try
			{
				s_native(Marshal.GetFunctionPointerForDelegate(callback), wide);
			}
			finally
			{
				Marshal.FreeHGlobal(wide);
			}
			GC.KeepAlive(callback);
			return got;
		}

		[Fact]
		public void Wide_query_and_worklist_results_arrive_whole()
		{
			const string result = "PatientName=ทดสอบ^Patient";
			Assert.Equal(result, Deliver<EXPORTS.PF_DICOM_QUERY_RESULT_CALLBACK_192>(
				set => (station, text, size, user) => { set(text); return EXPORTS.ReturnOfCallbackEnum.QCAP_RT_OK; }, result));
			Assert.Equal(result, Deliver<EXPORTS.PF_DICOM_WORKLIST_QUERY_RESULT_CALLBACK_192>(
				set => (connect, text, size, user) => { set(text); return EXPORTS.ReturnOfCallbackEnum.QCAP_RT_OK; }, result));
		}
	}
}
