using System;
using mipl;
using NativeLayouts;

namespace MiplWrapper
{
    /// <summary>
    /// MIPL IntPtr Wrapper
    /// </summary>
    public class NativeBufferHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// 네이티브 버퍼 포인터
        /// </summary>
        protected unsafe NativeBuffer* pPtr;

        /// <summary>
        /// 가비지 컬렉션 보정용 변수 초기화
        /// </summary>
        protected ulong _gcPressure;

        /// <summary>
        /// System.Runtime.InteropServices.SafeHandle override C# 가비지 컬렉터에 의해 핸들이 회수될 때 실행되며, IntPtr 정리 작업을 담당
        /// </summary>
        /// <returns></returns>

        [System.Security.SecurityCritical]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected override unsafe bool ReleaseHandle()
        {
            // Handles holding zero or -1 count as invalid, so a handle that was already released
            // is not freed a second time.
            if (!IsInvalid)
            {
                NativeBuffer* num = pPtr;
                if (num != null)
                {
                    Module1.DeleteNativeBuffer(num, 1u);
                }
                // Clearing the handle makes IsInvalid true from this point on.
                handle = IntPtr.Zero;
                RemoveGCPressure();
            }
            return true;
        }

        /// <summary>
        /// Removes exactly the amount added earlier and then resets it to zero, so calling this
        /// twice removes nothing more.
        /// </summary>
        [System.Security.SecurityCritical]
        protected void RemoveGCPressure()
        {
            ulong gcPressure = _gcPressure;
            if (gcPressure > 0)
            {
                GC.RemoveMemoryPressure((long)gcPressure);
            }
            _gcPressure = 0;
        }

        [System.Security.SecurityTreatAsSafe]
        [System.Security.SecurityCritical]
        public unsafe NativeBufferHandle() : base(true)
        {
            pPtr = null;
            _gcPressure = 0ul;
        }

        public void SetGCPressure(ulong gcPressure)
        {
            // 기존 압력 제거
            RemoveGCPressure();
            _gcPressure = gcPressure;

            if (gcPressure > 0)
            {
                GC.AddMemoryPressure((long)gcPressure);
            }
            GC.KeepAlive(this);
        }

        //
        // 요약:
        //     pPtr이 가리키는 버퍼에서 NativeRecord 포인터를 가져옵니다.
        //
        // 반환 값:
        //     pPtr에서 얻은 NativeRecord 포인터입니다.
        [global::System.Runtime.CompilerServices.SpecialName]
        [System.Security.SecurityCritical]
        public unsafe NativeRecord* op_MemberSelection()
        {
            // pPtr is only valid while the handle has not been released. KeepAlive stops
            // finalization from freeing it during this call.
            NativeRecord* result = Module1.GetBixFromTa((SizedBlock58*)pPtr);
            GC.KeepAlive(this);
            return result;
        }

    }

}
