using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;


namespace Microsoft.Office.Interop.PowerPoint
{
    #region _Presentation
    /// <summary>
    /// Partial local copy of the PowerPoint presentation interface; the GUID and each DispId must
    /// match the real type, because calls go through IDispatch and are dispatched by these numbers,
    /// not by member order or name.
    /// </summary>
    [ComImport]
    [TypeIdentifier()]
    [Guid("9149349D-5A91-11CF-8700-00AA0060263B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _Presentation
    {
        #region _Presentation Members

        [DispId(2021)]
        object CustomDocumentProperties { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.IDispatch)][DispId(2021)]get; }
        
        [DispId(2037)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SaveCopyAs([MarshalAs(UnmanagedType.BStr)][In] string FileName, [In] PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, [In] MsoTriState EmbedTrueTypeFonts = MsoTriState.msoTriStateMixed);
        
        [DispId(2025)]
        string Name { [DispId(2025)][MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]get; }
        
        [DispId(2027)]
        MsoTriState Saved { [MethodImpl(MethodImplOptions.InternalCall)][DispId(2027)]get; [param: In][MethodImpl(MethodImplOptions.InternalCall)][DispId(2027)]set; }
        
        #endregion
    }
    #endregion _Presentation
}
