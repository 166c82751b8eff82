/*
 * Connects native MFC/C++ objects to managed .NET objects for the RFQ list, the forward-curve
 * document and view, and the component services. Managed objects are reached from native memory
 * through a 64-bit GCHandle value kept in the first word of a slot. An Alloc helper creates an
 * empty handle, a Set helper changes its target, Get helpers read and cast the target, and a Free
 * helper releases the handle and zeroes the word, so a slot must be allocated before it is set or
 * read. Native objects are built with @new plus a construction call that is unwound if it throws,
 * released with delete and their fixed byte size, and element arrays get an overflow guard on the
 * count. Forward-curve document operations find their view through a runtime-class down-cast and
 * do nothing when it fails.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Microsoft.VisualC.MFC;
using QUAREVIA.Framework.Interop.Components;
using QUAREVIA.Framework.Service.MetricsContract;
using QUAREVIA.Market.UI.ActiveRfq;
using QUAREVIA.Market.UI.Widget.CurveBase;
using MonitorTradeLink;

internal partial class Module1
{
    /// <summary>
    /// Only a true _Dealloc releases the block; false leaves the memory untouched. The 16 passed to
    /// delete must match the size the block was allocated with, and the B to E variants below
    /// follow the same rule.
    /// </summary>
    internal static unsafe void ReleaseSixteenByteBlockA(Native.NativeBlockSixteenA* block, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
            delete((void*) block, 16UL);
    }

    internal static unsafe void ClearDataTableOfHandle(Native.NativeBlockSixteenA* block, GcHandleSlot* handle)
    {
        // Looks up the control from the GC handle stored in handle and empties its Data
        // collection.
        GetActiveRfqListControl(handle).Data.Clear();
    }

    internal static unsafe void ReleaseTwentyFourByteBlock(Native.NativeBlockTwentyFour* block, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
            delete((void*) block, 24UL);
    }

    internal static unsafe void ReleaseSixteenByteBlockB(Native.NativeBlockSixteenB* block, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
            delete((void*) block, 16UL);
    }

    internal static unsafe void ReleaseSixteenByteBlockC(Native.NativeBlockSixteenC* block, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
            delete((void*) block, 16UL);
    }

    internal static unsafe void ReleaseSixteenByteBlockD(Native.NativeBlockSixteenD* block, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
            delete((void*) block, 16UL);
    }

    /// <summary>
    /// This function and the next two return null for every input.
    /// </summary>
    internal static unsafe void* GetNullCallableHandle(boost.detail.BoostNullCallableA* callable)
    {
        return null;
    }

    internal static unsafe void* GetNullCallableTypeHandle(boost.detail.BoostNullCallableA* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe void* GetNullCallableTypeInfo(boost.detail.BoostNullCallableA* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe void ForwardBoostFunctionBuffer(boost.detail.function.function_buffer* function_obj_ptr, ATL.ch* a0)
    {
        // Reinterprets the function buffer as the bound state that jwq takes and forwards a0
        // unchanged.
        jwq((boost._bi.BoostBindState*) function_obj_ptr, a0);
    }

    internal static unsafe void HandleWinFormsViewDraw(CWinFormsView* view, CDC* dc)
    {
    }

    internal static unsafe void DestroyMfcWindow(km* window)
    {
        // The km pointer reaches obc viewed as a CWnd pointer.
        obc((CWnd*) window);
    }

    internal static unsafe CObject* CreateActiveRfqView()
    {
        ActiveRfqView* activeRfqViewPtr = (ActiveRfqView*) @new(704UL);
        bool constructed = false;
        ActiveRfqView* result;
        try
        {
            result = activeRfqViewPtr != null ? jxr(activeRfqViewPtr) : null;
            // Set only after jxr returns, so the finally block can tell a completed construction
            // from one that left through an exception.
            constructed = true;
        }
        finally
        {
            // When jxr throws, the raw 704-byte block and FreeMemory go to the unwind helper so
            // the memory is released; after a successful construction the block is kept.
            if (!constructed)
                ___CxxCallUnwindDelDtor(&FreeMemory, (void*) activeRfqViewPtr);
        }
        return (CObject*) result;
    }

    internal static unsafe CRuntimeClass* GetActiveRfqViewRuntimeClass()
    {
        return obb();
    }

    internal static unsafe void NotifyRfqRowLinked(ActiveRfqView* view, RfqDataSet.RfqListRow i_row)
    {
        // Every call passes LinkedViewUpdateActive to jzb for this view.
        jzb(view, LinkedViewUpdate.LinkedViewUpdateActive);
    }

    /// <summary>
    /// Detaches the owner's RespondButtonHit and CurrentRowChanged handlers from the list control
    /// and then disposes the control; the handlers are removed first so none is attached while
    /// Dispose runs.
    /// </summary>
    internal static unsafe void UnhookRfqListEvents(ab.__l2.ListControlSlot* slot, GcHandleSlot* i_control)
    {
        ActiveRfqListControl activeRfqListControl1 = GetActiveRfqListControl(i_control);
        // The slot's first word holds the owner's address; jyn receives that address plus 656
        // together with the address itself, and the handler method is taken from the object it
        // returns.
        long owner1 = *(long*) slot;
        Action<RfqDataSet.RfqListRow> action1 = new Action<RfqDataSet.RfqListRow>(jyn(owner1 + 656L, owner1).OnRespondButtonHit);
        // Removal with -= succeeds because a new delegate to the same target and method compares
        // equal to the one added earlier; a delegate built from a different target would leave the
        // handler attached.
        activeRfqListControl1.RespondButtonHit -= action1;
        ActiveRfqListControl activeRfqListControl2 = GetActiveRfqListControl(i_control);
        long owner2 = *(long*) slot;
        // Same lookup as for the respond handler: a fresh owner read, offset 656, and a delegate
        // to OnCurrentRowChanged.
        Action<RfqDataSet.RfqListRow> action2 = new Action<RfqDataSet.RfqListRow>(jyn(owner2 + 656L, owner2).OnCurrentRowChanged);
        activeRfqListControl2.CurrentRowChanged -= action2;
        ActiveRfqListControl activeRfqListControl3 = GetListControlFromHandle(i_control);
        // A handle whose target is null stops here, after both handlers were removed, and nothing
        // is disposed.
        if (activeRfqListControl3 == null)
            return;
        activeRfqListControl3.Dispose();
    }

    [SecuritySafeCritical]
    internal static unsafe ActiveRfqListControl GetListControlFromHandle(GcHandleSlot* slot)
    {
        // Reads the 64-bit GCHandle value from the slot and casts its target; a target of another
        // type throws InvalidCastException, and a null target returns null.
        return (ActiveRfqListControl) GCHandle.FromIntPtr(new IntPtr(*(long*) slot)).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe GcHandleSlot* SetListControlHandle(GcHandleSlot* slot, ActiveRfqListControl t)
    {
        // Changes the target of the handle already in the slot; the handle value itself stays the
        // same, so the slot must have been filled by an Alloc helper first.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*) slot));
        handle.Target = t;
        return slot;
    }

    /// <summary>
    /// Frees the handle and writes zero into the slot, so the slot no longer carries the value of a
    /// released handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeGcHandleAtSlot(GcHandleSlot* slot)
    {
        ((GCHandle) new IntPtr(*(long*) slot)).Free();
        *(long*) slot = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe GcHandleSlot* AllocEmptyGcHandleSlot(GcHandleSlot* slot)
    {
        // GCHandle.Alloc(null) creates a normal handle with no target, which a Set helper fills
        // later; its 64-bit value becomes the slot's first word.
        IntPtr handle = (IntPtr) GCHandle.Alloc(null);
        *(long*) slot = handle.ToInt64();
        return slot;
    }

    /// <summary>
    /// Same free-then-zero steps as FreeGcHandleAtSlot, applied to a forward-curve slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeForwardCurveGcSlotA(ForwardCurveGcSlotA* slot)
    {
        ((GCHandle) new IntPtr(*(long*) slot)).Free();
        *(long*) slot = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe ForwardCurveGcSlotA* AllocForwardCurveGcSlotA(ForwardCurveGcSlotA* slot)
    {
        // Same empty-handle allocation as AllocEmptyGcHandleSlot; the caller owns the handle until
        // the matching Free helper runs.
        IntPtr handle = (IntPtr) GCHandle.Alloc(null);
        *(long*) slot = handle.ToInt64();
        return slot;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeForwardCurveGcSlotB(ForwardCurveGcSlotB* slot)
    {
        ((GCHandle) new IntPtr(*(long*) slot)).Free();
        *(long*) slot = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe CWinFormsEventsHelper GetCurveEventsHelper(CurveEventsGcSlot* slot)
    {
        // Reads the GC handle in the slot and casts its target to CWinFormsEventsHelper;
        // GetCurveEventsHelperAlt has an identical body.
        return (CWinFormsEventsHelper) GCHandle.FromIntPtr(new IntPtr(*(long*) slot)).Target;
    }

    [SecuritySafeCritical]
    internal static unsafe CWinFormsEventsHelper GetCurveEventsHelperAlt(CurveEventsGcSlot* slot)
    {
        return (CWinFormsEventsHelper) GCHandle.FromIntPtr(new IntPtr(*(long*) slot)).Target;
    }

    [SecuritySafeCritical]
    internal static unsafe ActiveRfqView.delegate_proxy_type GetRfqDelegateProxy(CurveDelegateGcSlotA* slot)
    {
        // The slot's handle target must be an ActiveRfqView delegate proxy, or the cast throws;
        // GetRfqDelegateProxyAlt does the same.
        return (ActiveRfqView.delegate_proxy_type) GCHandle.FromIntPtr(new IntPtr(*(long*) slot)).Target;
    }

    [SecuritySafeCritical]
    internal static unsafe ActiveRfqView.delegate_proxy_type GetRfqDelegateProxyAlt(CurveDelegateGcSlotA* slot)
    {
        return (ActiveRfqView.delegate_proxy_type) GCHandle.FromIntPtr(new IntPtr(*(long*) slot)).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe CurveDelegateGcSlotA* SetRfqDelegateProxy(CurveDelegateGcSlotA* slot, ActiveRfqView.delegate_proxy_type t)
    {
        // Replaces the proxy target in the existing handle without changing the handle value in
        // the slot.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*) slot));
        handle.Target = t;
        return slot;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeRfqDelegateProxy(CurveDelegateGcSlotA* slot)
    {
        ((GCHandle) new IntPtr(*(long*) slot)).Free();
        *(long*) slot = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe CurveDelegateGcSlotA* AllocRfqDelegateProxy(CurveDelegateGcSlotA* slot)
    {
        // Creates the empty handle that SetRfqDelegateProxy later fills and FreeRfqDelegateProxy
        // releases.
        IntPtr handle = (IntPtr) GCHandle.Alloc(null);
        *(long*) slot = handle.ToInt64();
        return slot;
    }

    internal static unsafe void ReleaseSixteenByteBlockE(Native.NativeBlockSixteenE* block, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
            delete((void*) block, 16UL);
    }

    internal static unsafe int RunProcedureA(void* i_procedure)
    {
        // jxv receives the procedure pointer viewed as a ProcedureSlotA, and 0 is returned
        // whatever jxv did.
        jxv((z.__l2.ProcedureSlotA*) i_procedure);
        return 0;
    }

    internal static unsafe int RunProcedureB(void* i_procedure)
    {
        // Same shape as RunProcedureA, with jyf and ProcedureSlotB.
        jyf((y.__l2.ProcedureSlotB*) i_procedure);
        return 0;
    }

    internal static unsafe int RunProcedureC(void* i_procedure)
    {
        // Same shape again, with jyh and ProcedureSlotC.
        jyh((af.__l2.ProcedureSlotC*) i_procedure);
        return 0;
    }

    internal static unsafe void ReleaseAxBuilderLog(DotNet.ExpressionResolutionManager.CExpressionResolutionManagerAxBuilder* builder)
    {
        // The builder reaches nxz viewed as a CLog pointer.
        nxz((QUAREVIACommon.DotNet.CLog*) builder);
    }

    internal static unsafe void ReleaseMetricReporterHandle(Native.MetricReporterSlot* slot)
    {
        // The slot's first word points to an 8-byte native handle whose first word is a GCHandle
        // value; that handle is freed and the 8 bytes deleted, while a null pointer returns
        // without any work.
        DotNet.MetricReporter.CMetricReporterHandle* metricReporterHandlePtr = (DotNet.MetricReporter.CMetricReporterHandle*) *(long*) slot;
        if (metricReporterHandlePtr == null)
            return;
        FreeMetricReporterGcSlot((MetricReporterGcSlot*) metricReporterHandlePtr);
        delete((void*) metricReporterHandlePtr, 8UL);
    }

    internal static unsafe void ReleaseComponentsFactory(Native.ComponentsFactorySlot* slot)
    {
        // A non-null factory goes through obg and then has its 40 bytes deleted; a null pointer
        // does nothing.
        DotNet.CComponentsFactory* componentsFactoryPtr = (DotNet.CComponentsFactory*) *(long*) slot;
        if (componentsFactoryPtr == null)
            return;
        obg(componentsFactoryPtr);
        delete((void*) componentsFactoryPtr, 40UL);
    }

    internal static unsafe void ReleaseComponentManagerHandle(Native.ComponentManagerSlot* slot)
    {
        // Same steps as ReleaseMetricReporterHandle: free the GCHandle held in the 8-byte handle,
        // then delete it.
        DotNet.ComponentManager.CComponentManagerHandle* componentManagerHandlePtr = (DotNet.ComponentManager.CComponentManagerHandle*) *(long*) slot;
        if (componentManagerHandlePtr == null)
            return;
        FreeComponentManagerGcSlot((ComponentManagerGcSlot*) componentManagerHandlePtr);
        delete((void*) componentManagerHandlePtr, 8UL);
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeMetricReporterGcSlot(MetricReporterGcSlot* slot)
    {
        ((GCHandle) new IntPtr(*(long*) slot)).Free();
        *(long*) slot = 0L;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeComponentManagerGcSlot(ComponentManagerGcSlot* slot)
    {
        ((GCHandle) new IntPtr(*(long*) slot)).Free();
        *(long*) slot = 0L;
    }

    internal static unsafe Native.SpreadMatrixSlot* MoveAssignSpreadMatrix(Native.SpreadMatrixSlot* target, Native.SpreadMatrixSlot* _Right)
    {
        // Takes the manager pointer out of _Right and zeroes _Right before kbr receives it, so the
        // source slot no longer holds the manager; returning target lets calls be chained.
        CSpreadMatrixManager* matrixManagerPtr = (CSpreadMatrixManager*) *(long*) _Right;
        *(long*) _Right = 0L;
        kbr(target, matrixManagerPtr);
        return target;
    }

    internal static unsafe Native.SystemMessageSenderSlot* MoveAssignSystemMessageSender(Native.SystemMessageSenderSlot* target, Native.SystemMessageSenderSlot* _Right)
    {
        // Same take-and-zero steps as MoveAssignSpreadMatrix, with kbp receiving the sender.
        DotNet.SystemMessageSender.CSystemMessageSender* messageSenderPtr = (DotNet.SystemMessageSender.CSystemMessageSender*) *(long*) _Right;
        *(long*) _Right = 0L;
        kbp(target, messageSenderPtr);
        return target;
    }

    internal static unsafe Native.OptProviderAccessorSlot* MoveAssignOptProviderAccessor(Native.OptProviderAccessorSlot* target, Native.OptProviderAccessorSlot* _Right)
    {
        // Same take-and-zero steps again, with kbo receiving the accessor.
        DotNet.OPTProviderAccessor.COPTProviderAccessor* copProviderAccessorPtr = (DotNet.OPTProviderAccessor.COPTProviderAccessor*) *(long*) _Right;
        *(long*) _Right = 0L;
        kbo(target, copProviderAccessorPtr);
        return target;
    }

    internal static unsafe void ResetComponentsFactoryPointer(Native.ComponentsFactorySlot* slot, DotNet.CComponentsFactory* _Ptr)
    {
        // Stores _Ptr before destroying the previous factory, so the slot already holds the new
        // pointer while obg runs. Example: old A, new B leaves B in the slot, then A goes through
        // obg and a 40-byte delete; a null old pointer skips the destruction.
        DotNet.CComponentsFactory* componentsFactoryPtr = (DotNet.CComponentsFactory*) *(long*) slot;
        *(long*) slot = (long) _Ptr;
        if (componentsFactoryPtr == null)
            return;
        obg(componentsFactoryPtr);
        delete((void*) componentsFactoryPtr, 40UL);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ReportSpreadMatrixReady(CSpreadMatrixManager* manager)
    {
        // Returns true for every manager.
        return true;
    }

    internal static unsafe ComponentManagerAx GetComponentManagerAx(DotNet.Cli.ComponentManagerAxHolder* holder)
    {
        // The holder's first word is the GCHandle of a wrapper object, and GetObject on that
        // wrapper yields the ComponentManagerAx.
        return GetComponentManagerWrapper((ComponentManagerGcSlot*) holder).GetObject();
    }

    internal static unsafe void ReleaseMetricReporterSlot(boost.MetricReporterRefSlot* slot)
    {
        // Dereferences the slot and hands the handle pointer to DeleteMetricReporterHandle, which
        // returns early on null.
        DeleteMetricReporterHandle((DotNet.MetricReporter.CMetricReporterHandle*) *(long*) slot);
    }

    internal static unsafe void ReleaseComponentsFactorySlot(boost.ComponentsFactoryRefSlot* slot)
    {
        // Dereferences the slot and hands the factory pointer to DeleteComponentsFactory, which
        // returns early on null.
        DeleteComponentsFactory((DotNet.CComponentsFactory*) *(long*) slot);
    }

    internal static unsafe void ReleaseComponentManagerSlot(boost.ComponentManagerRefSlot* slot)
    {
        // Dereferences the slot and hands the handle pointer to DeleteComponentManagerHandle,
        // which returns early on null.
        DeleteComponentManagerHandle((DotNet.ComponentManager.CComponentManagerHandle*) *(long*) slot);
    }

    [SecuritySafeCritical]
    internal static unsafe DotNet.CDotNetObjectWrapper<IMetricReporter> GetMetricReporterWrapper(MetricReporterGcSlot* slot)
    {
        // The handle target must be a CDotNetObjectWrapper of IMetricReporter, or the cast throws.
        return (DotNet.CDotNetObjectWrapper<IMetricReporter>) GCHandle.FromIntPtr(new IntPtr(*(long*) slot)).Target;
    }

    [SecuritySafeCritical]
    internal static unsafe DotNet.CDotNetObjectWrapper<ComponentManagerAx> GetComponentManagerWrapper(ComponentManagerGcSlot* slot)
    {
        return (DotNet.CDotNetObjectWrapper<ComponentManagerAx>) GCHandle.FromIntPtr(new IntPtr(*(long*) slot)).Target;
    }

    /// <summary>
    /// Same release steps as ReleaseMetricReporterHandle, but it receives the handle pointer
    /// directly instead of a slot that holds it.
    /// </summary>
    internal static unsafe void DeleteMetricReporterHandle(DotNet.MetricReporter.CMetricReporterHandle* x)
    {
        if (x == null)
            return;
        FreeMetricReporterGcSlot((MetricReporterGcSlot*) x);
        delete((void*) x, 8UL);
    }

    /// <summary>
    /// Same release steps as ReleaseComponentsFactory: obg, then a 40-byte delete, with null
    /// ignored.
    /// </summary>
    internal static unsafe void DeleteComponentsFactory(DotNet.CComponentsFactory* x)
    {
        if (x == null)
            return;
        obg(x);
        delete((void*) x, 40UL);
    }

    internal static unsafe void DeleteComponentManagerHandle(DotNet.ComponentManager.CComponentManagerHandle* x)
    {
        if (x == null)
            return;
        FreeComponentManagerGcSlot((ComponentManagerGcSlot*) x);
        delete((void*) x, 8UL);
    }

    internal static unsafe void DisposeNetChangeCurveType(ForwardCurve.CurveTypeNetChange* curveType)
    {
        // oct receives the net-change curve type viewed as a CurveTypeSpec;
        // DisposeCurveTypeForward and DisposeCurveTypeYield below do the same.
        oct((ForwardCurve.CurveTypeSpec*) curveType);
    }

    internal static unsafe CRuntimeClass* GetCurveTypeRuntimeClass()
    {
        return ocr();
    }

    /// <summary>
    /// Same create-and-unwind steps as CreateActiveRfqView, with 1656 bytes and kdv as the
    /// construction call.
    /// </summary>
    internal static unsafe CObject* CreateForwardCurveDoc()
    {
        CForwardCurveDoc* forwardCurveDocPtr = (CForwardCurveDoc*) @new(1656UL);
        bool constructed = false;
        CForwardCurveDoc* result;
        try
        {
            result = forwardCurveDocPtr != null ? kdv(forwardCurveDocPtr) : null;
            constructed = true;
        }
        finally
        {
            // Releases the 1656-byte block only when kdv threw before completing.
            if (!constructed)
                ___CxxCallUnwindDelDtor(&FreeMemory, (void*) forwardCurveDocPtr);
        }
        return (CObject*) result;
    }

    internal static unsafe CRuntimeClass* GetForwardCurveDocRuntimeClass()
    {
        return nsj();
    }

    internal static unsafe void DestroyCurveNodeListA(Native.CurveNodeSlotA* slot)
    {
        kfz((Native.CurveNodeListA*) slot);
    }

    /// <summary>
    /// kgu receives the same slot address twice, once as the list record and once as its allocator.
    /// </summary>
    internal static unsafe void DestroyCurveNodeBuffer(Native.CurveNodeSlotB* slot)
    {
        kgu((Native.NativeLayout16Record093*) slot, (Native.CurveNodeAllocatorA*) slot);
    }

    internal static unsafe void DisposeCurveTypeForward(ForwardCurve.CurveTypeForward* curveType)
    {
        oct((ForwardCurve.CurveTypeSpec*) curveType);
    }

    internal static unsafe void DisposeCurveTypeYield(ForwardCurve.CurveTypeYield* curveType)
    {
        oct((ForwardCurve.CurveTypeSpec*) curveType);
    }

    /// <summary>
    /// nxh gives the document's view, and AfxDynamicDownCast returns null unless that view belongs
    /// to the runtime class from kmd; in that case the launch info is not applied.
    /// </summary>
    internal static unsafe void ApplyLaunchToForwardCurveView(CForwardCurveDoc* doc, LaunchInfo* i_pLaunchInfo, int i_bUpdateNow)
    {
        QUAREVIADoc* quareviaDocPtr = (QUAREVIADoc*) doc;
        CView* cView = nxh(quareviaDocPtr);
        CForwardCurveView* forwardCurveViewPtr = (CForwardCurveView*) AfxDynamicDownCast(kmd(), (CObject*) cView);
        if (forwardCurveViewPtr == null)
            return;
        knb(forwardCurveViewPtr, i_pLaunchInfo, i_bUpdateNow);
    }

    /// <summary>
    /// kpj runs only when the document's view passes the same down-cast; otherwise nothing happens.
    /// </summary>
    internal static unsafe void RedrawForwardCurveView(CForwardCurveDoc* doc)
    {
        QUAREVIADoc* quareviaDocPtr = (QUAREVIADoc*) doc;
        CView* cView = nxh(quareviaDocPtr);
        CForwardCurveView* forwardCurveViewPtr = (CForwardCurveView*) AfxDynamicDownCast(kmd(), (CObject*) cView);
        if (forwardCurveViewPtr == null)
            return;
        kpj(forwardCurveViewPtr);
    }

    /// <summary>
    /// Checks the down-cast once and returns if it fails, then repeats the view lookup and the cast
    /// before koi receives the color dialog.
    /// </summary>
    internal static unsafe void ApplyColorToForwardCurveView(CForwardCurveDoc* doc, QUAREVIAColorDlg* i_pDlgColor)
    {
        QUAREVIADoc* quareviaDocPtr1 = (QUAREVIADoc*) doc;
        CView* cView1 = nxh(quareviaDocPtr1);
        if (AfxDynamicDownCast(kmd(), (CObject*) cView1) == null)
            return;
        QUAREVIADoc* quareviaDocPtr2 = (QUAREVIADoc*) doc;
        CView* cView2 = nxh(quareviaDocPtr2);
        CForwardCurveView* forwardCurveViewPtr = (CForwardCurveView*) AfxDynamicDownCast(kmd(), (CObject*) cView2);
        koi(forwardCurveViewPtr, i_pDlgColor);
    }

    internal static unsafe void DisposeCurvePointNoContinuation(ForwardCurve.CurvePointNoContinuation* point)
    {
        ocf((ForwardCurve.CurvePointContinuationSpec*) point);
    }

    /// <summary>
    /// kpi runs on the view only when the down-cast succeeds, but the value from nzg on the
    /// document is returned in both cases.
    /// </summary>
    internal static unsafe int ValidateForwardCurveDoc(CForwardCurveDoc* doc)
    {
        QUAREVIADoc* quareviaDocPtr = (QUAREVIADoc*) doc;
        CView* cView = nxh(quareviaDocPtr);
        CForwardCurveView* forwardCurveViewPtr = (CForwardCurveView*) AfxDynamicDownCast(kmd(), (CObject*) cView);
        if (forwardCurveViewPtr != null)
            kpi(forwardCurveViewPtr);
        return nzg(quareviaDocPtr);
    }

    internal static unsafe void ClearCurveNodeListA(Native.Record24Bytes16* list)
    {
        kgj(list);
    }

    internal static unsafe void ClearStdListA(Native.Record24Bytes37* list)
    {
        kgk(list);
    }

    /// <summary>
    /// The iterator is a single 64-bit word, and it is set to the node address before being
    /// returned.
    /// </summary>
    internal static unsafe Native.NativeLayout8Record077* InitCurveNodeIteratorA(Native.NativeLayout8Record077* iterator, Native.NativeLayout88Record046* _Pnode, Native.NativeLayout16Record093* _Plist)
    {
        *(long*) iterator = (long) _Pnode;
        return iterator;
    }

    /// <summary>
    /// Same as InitCurveNodeIteratorA, for the 56-byte node type.
    /// </summary>
    internal static unsafe Native.NativeLayout8Record078* InitCurveNodeIteratorB(Native.NativeLayout8Record078* iterator, Native.NativeLayout56Record048* _Pnode, Native.NativeLayout16Record095* _Plist)
    {
        *(long*) iterator = (long) _Pnode;
        return iterator;
    }

    /// <summary>
    /// Overwrites the pointer's first word with the address khc returns when it is given the same
    /// memory viewed as an allocator.
    /// </summary>
    internal static unsafe void InitCurveNodePointerA(Native.CurveNodePointerA* pointer)
    {
        *(long*) pointer = (long) khc((Native.CurveNodeAllocatorA*) pointer);
    }

    internal static unsafe void InitCurveNodePointerB(Native.CurveNodeListA* list)
    {
        *(long*) list = (long) khd((Native.CurveNodeAllocatorB*) list);
    }

    internal static unsafe void DeallocateCurvePointRange(ForwardCurve.CurvePointData* _First, ForwardCurve.CurvePointData* _Last, Native.CurvePointAllocator* _Al)
    {
    }

    internal static unsafe void DeallocateIntRange(int* _First, int* _Last, Native.IntAllocatorSlot* _Al)
    {
    }

    /// <summary>
    /// Counts above 209622091746699450 go to ity before the multiplication, because that is the
    /// largest count whose product with 88 fits in a ulong: 209622091746699450 × 88 =
    /// 18446744073709551600.
    /// </summary>
    internal static unsafe Native.NativeLayout88Record046* AllocateCurveNodeArrayA(Native.CurveNodeAllocatorA* allocator, ulong _Count)
    {
        if (_Count > 209622091746699450UL)
            ity();
        ulong size = _Count * 88UL;
        void* memory;
        // Requests of 4096 bytes or more go to itt and smaller non-zero ones go to @new. Example:
        // 3 nodes are 264 bytes through @new, 50 nodes are 4400 bytes through itt, and a count of
        // 0 returns null.
        if (size >= 4096UL)
            memory = itt(size);
        else if (size != 0UL)
            memory = @new(size);
        else
            memory = null;
        return (Native.NativeLayout88Record046*) memory;
    }

    internal static unsafe Native.NativeLayout56Record048* AllocateCurveNodeArrayB(Native.CurveNodeAllocatorB* allocator, ulong _Count)
    {
        // 329406144173384850 is the largest count whose product with 56 fits in a ulong; any
        // larger count reaches ity first.
        if (_Count > 329406144173384850UL)
            ity();
        ulong size = _Count * 56UL;
        void* memory;
        if (size >= 4096UL)
            memory = itt(size);
        else if (size != 0UL)
            memory = @new(size);
        else
            memory = null;
        return (Native.NativeLayout56Record048*) memory;
    }

    internal static unsafe Native.NativeLayout32Record037* AllocateCurveNodeArrayC(Native.CurveNodeAllocatorC* allocator, ulong _Count)
    {
        // 576460752303423487 × 32 = 18446744073709551584, the last multiple of 32 below 2^64, so
        // larger counts reach ity.
        if (_Count > 576460752303423487UL)
            ity();
        ulong size = _Count * 32UL;
        void* memory;
        if (size >= 4096UL)
            memory = itt(size);
        else if (size != 0UL)
            memory = @new(size);
        else
            memory = null;
        return (Native.NativeLayout32Record037*) memory;
    }

    /// <summary>
    /// Both list variants are destroyed through kit, viewed as CurveListBaseA.
    /// </summary>
    internal static unsafe void DestroyCurveListA(Native.NativeLayout16Record052* list)
    {
        kit((Native.CurveListBaseA*) list);
    }

    internal static unsafe void DestroyCurveListB(Native.NativeLayout16Record062* list)
    {
        kit((Native.CurveListBaseA*) list);
    }

    internal static unsafe void ClearVertLineBuffer(Native.NativeLayout24Record105* buffer)
    {
    }

    /// <summary>
    /// Every call returns null for this callable type; the C through F groups below repeat the same
    /// three null-returning functions.
    /// </summary>
    internal static unsafe void* GetNullAgyHandle(boost.detail.BoostNullCallableB* callable)
    {
        return null;
    }

    internal static unsafe void* GetAgyTypeInfo(boost.detail.BoostNullCallableB* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe void* GetAgyTypeInfoAlt(boost.detail.BoostNullCallableB* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe void* GetNullAhbHandle(boost.detail.BoostNullCallableC* callable)
    {
        return null;
    }

    internal static unsafe void* GetAhbTypeInfo(boost.detail.BoostNullCallableC* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe void* GetAhbTypeInfoAlt(boost.detail.BoostNullCallableC* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe void* GetNullAhcHandle(boost.detail.BoostNullCallableD* callable)
    {
        return null;
    }

    internal static unsafe void* GetAhcTypeInfo(boost.detail.BoostNullCallableD* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe void* GetAhcTypeInfoAlt(boost.detail.BoostNullCallableD* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe void* GetNullAhdHandle(boost.detail.BoostNullCallableE* callable)
    {
        return null;
    }

    internal static unsafe void* GetAhdTypeInfo(boost.detail.BoostNullCallableE* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe void* GetAhdTypeInfoAlt(boost.detail.BoostNullCallableE* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe void* GetNullAheHandle(boost.detail.BoostNullCallableF* callable)
    {
        return null;
    }

    internal static unsafe void* GetAheTypeInfo(boost.detail.BoostNullCallableF* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe void* GetAheTypeInfoAlt(boost.detail.BoostNullCallableF* callable, type_info* type)
    {
        return null;
    }

    internal static unsafe ForwardCurve.CurvePointData* AllocateCurvePointNodes(Native.CurvePointAllocator* allocator, ulong _Count)
    {
        // 384307168202282325 × 48 = 18446744073709551600 is the largest product that fits in a
        // ulong; 100 points need 4800 bytes and take the itt path.
        if (_Count > 384307168202282325UL)
            ity();
        ulong size = _Count * 48UL;
        void* memory;
        if (size >= 4096UL)
            memory = itt(size);
        else if (size != 0UL)
            memory = @new(size);
        else
            memory = null;
        return (ForwardCurve.CurvePointData*) memory;
    }

    internal static unsafe int* AllocateIntBuffer(Native.IntAllocatorSlot* allocator, ulong _Count)
    {
        // 4611686018427387903 × 4 = 18446744073709551612. A count of 1024 ints is exactly 4096
        // bytes and takes the itt path, while 1023 ints go through @new.
        if (_Count > 4611686018427387903UL)
            ity();
        ulong size = _Count * 4UL;
        void* memory;
        if (size >= 4096UL)
            memory = itt(size);
        else if (size != 0UL)
            memory = @new(size);
        else
            memory = null;
        return (int*) memory;
    }

    internal static unsafe void DestroyCurveListC(Native.NativeLayout16Record069* list)
    {
        // kku receives the list viewed as CurveListBaseB, and DestroyCurveListD below passes its
        // list to kkv as CurveListBaseC.
        kku((Native.CurveListBaseB*) list);
    }

    internal static unsafe void DestroyCurveListD(Native.NativeLayout16Record068* list)
    {
        kkv((Native.CurveListBaseC*) list);
    }

    internal static unsafe void ReleaseNullInfoSpec(NullInfoSpec* spec)
    {
        // olg receives the spec viewed as an InfoSpec.
        olg((InfoSpec*) spec);
    }

    internal static unsafe ForwardCurve.CurveTimeType GetNetChangeTimeType(ForwardCurve.CurveTimeAndDataSpecNetChange* spec)
    {
        // Net-change specs report Current for every input.
        return ForwardCurve.CurveTimeType.Current;
    }

    internal static unsafe ScrollBehavior GetNetChangeScrollBehavior(ForwardCurve.CurveTimeAndDataSpecNetChange* spec)
    {
        // Net-change specs report NoScroll for every input.
        return ScrollBehavior.NoScroll;
    }

    /// <summary>
    /// Same create-and-unwind steps as CreateActiveRfqView, with 1464 bytes and kmo as the
    /// construction call.
    /// </summary>
    internal static unsafe CObject* CreateForwardCurveView()
    {
        CForwardCurveView* forwardCurveViewPtr = (CForwardCurveView*) @new(1464UL);
        bool constructed = false;
        CForwardCurveView* result;
        try
        {
            result = forwardCurveViewPtr != null ? kmo(forwardCurveViewPtr) : null;
            constructed = true;
        }
        finally
        {
            if (!constructed)
                ___CxxCallUnwindDelDtor(&FreeMemory, (void*) forwardCurveViewPtr);
        }
        return (CObject*) result;
    }

    internal static unsafe CRuntimeClass* GetForwardCurveViewRuntimeClass()
    {
        return obb();
    }

    internal static unsafe AFX_MSGMAP* GetForwardCurveViewMessageMap(CForwardCurveView* view)
    {
        // The view argument does not change the result; the message map comes from kmg.
        return kmg();
    }

    /// <summary>
    /// Copies the three flag bits 1, 2 and 4 one by one into the result and drops any other bit.
    /// Example: 13 (8|4|1) gives 5, and 6 gives 6.
    /// </summary>
    internal static ForwardCurve.ButtonsState ToButtonsState(Com.ButtonsState i_state)
    {
        int num;
        if (((int) i_state & 1) == 0)
            num = 0;
        else
            num = 1;
        int i_state1 = num;
        if (((int) i_state & 2) != 0)
            i_state1 = i_state1 | 2;
        if (((int) i_state & 4) != 0)
            i_state1 = i_state1 | 4;
        return (ForwardCurve.ButtonsState) i_state1;
    }

    internal static unsafe void ResetViewPreferences(ForwardCurve.ForwardCurveViewPreferences* preferences)
    {
        nzp((tp.ViewTradingPreferences*) preferences);
    }

    internal static unsafe void DestroyCurveColorRangeA(Native.CurveListSlotI* list)
    {
        // kve receives the slot address twice, once as the range record and once as the node list;
        // DestroyCurveColorRangeB does the same with kvc.
        kve((Native.NativeLayout16Record089*) list, (Native.CurveNodeListF*) list);
    }

    internal static unsafe void DestroyCurveColorRangeB(Native.CurveListSlotJ* list)
    {
        kvc((Native.NativeLayout16Record090*) list, (Native.CurveNodeListG*) list);
    }

    internal static unsafe void DestroyCurveListE(Native.CurveListSlotK* list)
    {
        kso((Native.CurveListBaseD*) list);
    }

    internal static unsafe void ReleaseCurveColorEntry(CurveColorEntrySpec* entry)
    {
        // nov receives the entry viewed as an ATL.ch pointer.
        nov((ATL.ch*) entry);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLessInt(Native.IntPointerA* i_first, Native.IntPointerA* i_second)
    {
        // Compares the ints stored at the start of each pointed-to object; equal values give false
        // here and in IsGreaterInt.
        return *(int*) i_first < *(int*) i_second;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsGreaterInt(Native.IntPointerA* i_first, Native.IntPointerA* i_second)
    {
        return *(int*) i_first > *(int*) i_second;
    }

    internal static unsafe void OnForwardCurveViewSize(CForwardCurveView* view, uint nType, int cx, int cy)
    {
        // ofb runs first with the size arguments viewed through CWinFormsView, and only then does
        // kpk run with the view alone.
        ofb((CWinFormsView*) view, nType, cx, cy);
        kpk(view);
    }

    internal static unsafe void SetForwardCurveViewActive(CForwardCurveView* view)
    {
        // SetForwardCurveViewActive and SetForwardCurveViewInactive differ only in the flag they
        // pass to kqq.
        kqq(view, true);
    }

    internal static unsafe void SetForwardCurveViewInactive(CForwardCurveView* view)
    {
        kqq(view, false);
    }

    /// <summary>
    /// Passes each contract's ContractId to kok in array order, with i_contracts.Length as the loop
    /// bound. An empty array returns before the loop, and a null array throws
    /// NullReferenceException at the Length check.
    /// </summary>
    internal static unsafe void AddContractsToView(CForwardCurveView* view, Com.Contract[] i_contracts, int i_contractsCount)
    {
        int index = 0;
        if (0 >= i_contracts.Length)
            return;
        do
        {
            Com.Contract contract = i_contracts[index];
            kok(view, contract.ContractId);
            ++index;
        }
        while (index < i_contracts.Length);
    }

    internal static unsafe void ApplyPreviousButtonsState(CForwardCurveView* view, Com.ButtonsState i_previousState)
    {
        // The Com flags go through ToButtonsState first, so only bits 1, 2 and 4 reach kpd.
        kpd(view, ToButtonsState(i_previousState));
    }

    internal static unsafe void OnForwardCurveViewActivateChanged(CForwardCurveView* view, int bActivate, CView* pActivateView, CView* pDeactiveView)
    {
        // oeg always runs first; kqy runs only on activation, when bActivate is non-zero, and
        // receives a null LaunchInfo.
        oeg((CWinFormsView*) view, bActivate, pActivateView, pDeactiveView);
        if (bActivate == 0)
            return;
        kqy(view, (LaunchInfo*) null);
    }

    internal static unsafe void DestroyCurveListF(Native.Record24Bytes39* list)
    {
        // ktd, ktg and ktt each receive their 24-byte list record unchanged.
        ktd(list);
    }

    internal static unsafe void DestroyCurveListG(Native.Record24Bytes15* list)
    {
        ktg(list);
    }

    internal static unsafe void DestroyCurveListH(Native.Record24Bytes28* list)
    {
        ktt(list);
    }

    /// <summary>
    /// The iterator's only word is set to the element address _Parg before the iterator is
    /// returned; the other Init helpers below store their node or element address the same way.
    /// </summary>
    internal static unsafe Native.NativeLayout8Record116* InitIntIterator(Native.NativeLayout8Record116* iterator, int* _Parg, Native._Container_base0* _Pvector)
    {
        *(long*) iterator = (long) _Parg;
        return iterator;
    }

    internal static unsafe Native.NativeLayout8Record080* InitCurveNodeHandle(Native.NativeLayout8Record080* iterator, Native.NativeLayout56Record050* _Pnode, Native.NativeLayout16Record096* _Plist)
    {
        *(long*) iterator = (long) _Pnode;
        return iterator;
    }

    internal static unsafe Native.NativeLayout8Record075* InitCurveNodeListIterator(Native.NativeLayout8Record075* iterator, Native.NativeLayout64Record043* _Pnode, Native.NativeLayout16Record090* _Plist)
    {
        *(long*) iterator = (long) _Pnode;
        return iterator;
    }

    internal static unsafe Native.NativeLayout8Record114* InitVertLineIterator(Native.NativeLayout8Record114* iterator, VertLineChangeInfo* _Parg, Native._Container_base0* _Pvector)
    {
        *(long*) iterator = (long) _Parg;
        return iterator;
    }

    internal static unsafe Native.NativeLayout8Record074* InitCurveNodeIteratorC(Native.NativeLayout8Record074* iterator, Native.NativeLayout96Record042* _Pnode, Native.NativeLayout16Record089* _Plist)
    {
        *(long*) iterator = (long) _Pnode;
        return iterator;
    }

    [SecuritySafeCritical]
    internal static unsafe CForwardCurveView.delegate_proxy_type GetCurveViewDelegateProxy(CurveDelegateGcSlotB* slot)
    {
        // The handle target must be a CForwardCurveView delegate proxy, or the cast throws;
        // GetCurveViewDelegateProxyAlt has the same body.
        return (CForwardCurveView.delegate_proxy_type) GCHandle.FromIntPtr(new IntPtr(*(long*) slot)).Target;
    }

    [SecuritySafeCritical]
    internal static unsafe CForwardCurveView.delegate_proxy_type GetCurveViewDelegateProxyAlt(CurveDelegateGcSlotB* slot)
    {
        return (CForwardCurveView.delegate_proxy_type) GCHandle.FromIntPtr(new IntPtr(*(long*) slot)).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe CurveDelegateGcSlotB* SetCurveViewDelegateProxy(CurveDelegateGcSlotB* slot, CForwardCurveView.delegate_proxy_type t)
    {
        // Replaces the proxy target inside the existing handle, so AllocCurveViewDelegateProxy
        // must have filled the slot first.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*) slot));
        handle.Target = t;
        return slot;
    }

    /// <summary>
    /// Frees the proxy handle and zeroes the slot, ending the pairing begun by
    /// AllocCurveViewDelegateProxy.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeCurveViewDelegateProxy(CurveDelegateGcSlotB* slot)
    {
        ((GCHandle) new IntPtr(*(long*) slot)).Free();
        *(long*) slot = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe CurveDelegateGcSlotB* AllocCurveViewDelegateProxy(CurveDelegateGcSlotB* slot)
    {
        // Creates an empty normal handle for the view's delegate proxy and stores its 64-bit value
        // in the slot.
        IntPtr handle = (IntPtr) GCHandle.Alloc(null);
        *(long*) slot = handle.ToInt64();
        return slot;
    }

    /// <summary>
    /// Checks every character by index, with noy giving the length on each pass; a character at 128
    /// or above, or below a space (32), returns false at once, and an empty string returns true.
    /// Example: tab (9) fails, tilde (126) passes, and é (233) fails.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsPrintableAscii(ATL.ch* i_string)
    {
        int index = 0;
        while (index < noy((ATL.ei*) i_string))
        {
            if ((uint) nmf((ATL.ei*) i_string, index) >= 128U || nmf((ATL.ei*) i_string, index) < ' ')
                return false;
            ++index;
        }
        return true;
    }

    internal static unsafe void DeallocateAkaRange(Native.IntPointerA* _First, Native.IntPointerA* _Last, Native.ControlColorAllocator* _Al)
    {
    }

    internal static unsafe void DeallocateControlColors(ForwardCurve.ControlColor* _First, ForwardCurve.ControlColor* _Last, Native.ControlColorSlot* _Al)
    {
    }

    internal static unsafe void DeallocateVertLines(VertLineChangeInfo* _First, VertLineChangeInfo* _Last, Native.VertLineAllocator* _Al)
    {
    }

    internal static unsafe void ReleaseAxConstructorLog(QUAREVIACommon.DotNet.Utils.CAxConstructor* constructor)
    {
        // Same as ReleaseAxBuilderLog: the constructor reaches nxz viewed as a CLog pointer.
        nxz((QUAREVIACommon.DotNet.CLog*) constructor);
    }

    internal static unsafe void DisposeCurvePointStandard(ForwardCurve.CurvePointStandardContinuation* point)
    {
        // Same as DisposeCurvePointNoContinuation: ocf receives the standard-continuation point
        // viewed as a CurvePointContinuationSpec.
        ocf((ForwardCurve.CurvePointContinuationSpec*) point);
    }
}
