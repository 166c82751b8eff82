/*
 * Gives monitor documents and views, native containers and shared pointers small entry points that
 * mostly cast a pointer and forward to another routine, or return a fixed value. The sized
 * allocators share one pattern: reject a count whose byte size would overflow, send blocks of 4096
 * bytes or more to AllocateAligned and smaller ones to @new, and yield null for a zero count.
 * Managed objects are reached through 8-byte handle blocks that store a GCHandle as an integer;
 * the slot Reset and Destroy routines free that GCHandle first and then release the block.
 * Move-assign routines zero the source slot before passing its pointer to a Reset routine. The
 * Create routines allocate raw memory, construct in place, and give the memory back if the
 * constructor throws.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// Ends an active continuation by running the continuation-spec destroy routine on the same
	/// address, so the spec layout has to sit at the start of the active continuation.
	/// </summary>
	internal static unsafe void DestroyActiveContinuation(ForwardCurve.CurvePointActiveContinuation* continuation)
	{
		DestroyContinuationSpec((ForwardCurve.CurvePointContinuationSpec*)continuation);
	}

	/// <summary>
	/// Reads the owner's first 8 bytes as the owned address and gives it to DeleteOwnedObjectA; a
	/// zero address means nothing is owned, and no delete is made.
	/// </summary>
	internal static unsafe void ReleaseOwnedPointerA(Native.OwnedPointerA* owner)
	{
		ulong pointer = (ulong)(*(long*)owner);
		if (pointer != 0ul)
		{
			DeleteOwnedObjectA(pointer);
		}
	}

	/// <summary>
	/// Same steps as ReleaseOwnedPointerA, but the delete goes through DeleteOwnedObjectB.
	/// </summary>
	internal static unsafe void ReleaseOwnedPointerB(Native.OwnedPointerB* owner)
	{
		ulong pointer = (ulong)(*(long*)owner);
		if (pointer != 0ul)
		{
			DeleteOwnedObjectB(pointer);
		}
	}

	/// <summary>
	/// Returns raw storage for count 64-byte nodes; nothing is constructed here. The count limit is
	/// the largest value whose product with 64 still fits in 64 bits (2^58 - 1), so the multiply
	/// below can't wrap; any larger count goes to ThrowBadArrayLength before any memory is touched.
	/// </summary>
	internal static unsafe Native.NativeLayout64Record043* AllocateCurveNodesG(Native.CurveNodeListG* allocator, ulong count)
	{
		if (count > 288230376151711743ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 64ul;
		void* memory;
		// The byte size picks the route: count 100 gives 6400 bytes, at least 4096, so
		// AllocateAligned serves it; count 10 gives 640 bytes and goes to @new; count 0 gives size
		// 0 and the result is null, so callers must accept null for an empty request.
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (Native.NativeLayout64Record043*)memory;
	}

	internal static unsafe Native.NativeLayout96Record042* AllocateCurveNodesF(Native.CurveNodeListF* allocator, ulong count)
	{
		if (count > 192153584101141162ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 96ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (Native.NativeLayout96Record042*)memory;
	}

	internal static unsafe Native.NativeLayout56Record050* AllocateLayout56Record050(Native.Allocator56A* allocator, ulong count)
	{
		if (count > 329406144173384850ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 56ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (Native.NativeLayout56Record050*)memory;
	}

	/// <summary>
	/// Identical to AllocateLayout56Record050 in limit, element size and routing; only the pointer
	/// type of the result differs.
	/// </summary>
	internal static unsafe Native.NativeLayout56Record041* AllocateLayout56Record041(Native.Allocator56B* allocator, ulong count)
	{
		if (count > 329406144173384850ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 56ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (Native.NativeLayout56Record041*)memory;
	}

	/// <summary>
	/// Destroys the record by running the Record065Base destroy routine on the same address, so the
	/// base part has to start the record's layout.
	/// </summary>
	internal static unsafe void DestroyLayout16Record065(Native.NativeLayout16Record065* record)
	{
		DestroyRecord065Base((Native.Record065Base*)record);
	}

	/// <summary>
	/// Searches [first, last) with the runtime's four-byte search and returns a pointer to the
	/// first element equal to *value, or last when none matches; an empty range, where first equals
	/// last, returns last at once.
	/// </summary>
	internal static unsafe int* FindInt32(int* first, int* last, int* value)
	{
		int searched = *value;
		bool inRange = int.MinValue <= searched && searched <= int.MaxValue;
		if (!inRange)
		{
			return last;
		}
		return (int*)__std_find_trivial_4((void*)first, (void*)last, (uint)searched);
	}

	/// <summary>
	/// Frees the owned 24-byte record when the owner's stored address is nonzero; a zero address
	/// means there is nothing to free.
	/// </summary>
	internal static unsafe void ReleaseOwnedRecord24Bytes41(Native.OwnedRecord41* owner)
	{
		ulong pointer = (ulong)(*(long*)owner);
		if (pointer != 0ul)
		{
			FreeRecord24Bytes41((Native.Record24Bytes41*)pointer);
		}
	}

	/// <summary>
	/// Same steps as ReleaseOwnedRecord24Bytes41, using the free routine for this record type.
	/// </summary>
	internal static unsafe void ReleaseOwnedRecord24Bytes30(Native.OwnedRecord30* owner)
	{
		ulong pointer = (ulong)(*(long*)owner);
		if (pointer != 0ul)
		{
			FreeRecord24Bytes30((Native.Record24Bytes30*)pointer);
		}
	}

	/// <summary>
	/// Destroys the bound-function storage by treating the function buffer as the bind state it
	/// holds and running that state's destroy routine.
	/// </summary>
	internal static unsafe void DestroyBoundFunctionA(boost.detail.function.function_buffer* functionObject)
	{
		DestroyBindStateA((boost._bi.BindStateA*)functionObject);
	}

	internal static unsafe void PrepareSharedExpiredContinuation(boost.SharedExpiredContinuation* owner, ForwardCurve.CurvePointExpiredContinuation* pointer)
	{
	}

	internal static unsafe void PrepareSharedNoContinuation(boost.SharedNoContinuation* owner, ForwardCurve.CurvePointNoContinuation* pointer)
	{
	}

	internal static unsafe void PrepareSharedStandardContinuation(boost.SharedStandardContinuation* owner, ForwardCurve.CurvePointStandardContinuation* pointer)
	{
	}

	internal static unsafe void PrepareSharedActiveContinuation(boost.SharedActiveContinuation* owner, ForwardCurve.CurvePointActiveContinuation* pointer)
	{
	}

	internal static unsafe void PrepareSharedNetChange(boost.SharedNetChange* owner, ForwardCurve.CurveTimeAndDataSpecNetChange* pointer)
	{
	}

	internal static unsafe void DestroyLayout24Record102(Native.NativeLayout24Record102* record)
	{
	}

	/// <summary>
	/// Reports no deleter: the result is null whatever the counted block holds.
	/// </summary>
	internal static unsafe void* GetUntypedDeleterA(boost.detail.CountedImplA* counted)
	{
		return null;
	}

	/// <summary>
	/// Returns null for every requested type, so a typed deleter lookup on this counted block finds
	/// nothing; the local lookup below behaves the same.
	/// </summary>
	internal static unsafe void* GetDeleterA(boost.detail.CountedImplA* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetLocalDeleterA(boost.detail.CountedImplA* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetUntypedDeleterB(boost.detail.CountedImplB* counted)
	{
		return null;
	}

	internal static unsafe void* GetDeleterB(boost.detail.CountedImplB* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetLocalDeleterB(boost.detail.CountedImplB* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetUntypedDeleterC(boost.detail.CountedImplC* counted)
	{
		return null;
	}

	internal static unsafe void* GetDeleterC(boost.detail.CountedImplC* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetLocalDeleterC(boost.detail.CountedImplC* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetUntypedDeleterD(boost.detail.CountedImplD* counted)
	{
		return null;
	}

	internal static unsafe void* GetDeleterD(boost.detail.CountedImplD* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetLocalDeleterD(boost.detail.CountedImplD* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetUntypedDeleterE(boost.detail.CountedImplE* counted)
	{
		return null;
	}

	internal static unsafe void* GetDeleterE(boost.detail.CountedImplE* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetLocalDeleterE(boost.detail.CountedImplE* counted, type_info* type)
	{
		return null;
	}

	/// <summary>
	/// Destroys the record through the ListBaseA destroy routine, so the list base must begin the
	/// record's layout.
	/// </summary>
	internal static unsafe void DestroyLayout16Record054(Native.NativeLayout16Record054* record)
	{
		DestroyListBaseA((Native.ListBaseA*)record);
	}

	internal static unsafe void* GetUntypedDeleterF(boost.detail.CountedImplF* counted)
	{
		return null;
	}

	internal static unsafe void* GetDeleterF(boost.detail.CountedImplF* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetLocalDeleterF(boost.detail.CountedImplF* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void NoOpNetChange(ForwardCurve.CurveTimeAndDataSpecNetChange* netChange)
	{
	}

	internal static unsafe void NoOpActiveContinuation(ForwardCurve.CurvePointActiveContinuation* continuation)
	{
	}

	internal static unsafe void NoOpStandardContinuation(ForwardCurve.CurvePointStandardContinuation* continuation)
	{
	}

	internal static unsafe void NoOpNoContinuation(ForwardCurve.CurvePointNoContinuation* continuation)
	{
	}

	internal static unsafe void NoOpExpiredContinuation(ForwardCurve.CurvePointExpiredContinuation* continuation)
	{
	}

	internal static unsafe Native.IntPointerA* AllocateIntPointers(Native.ControlColorAllocator* allocator, ulong count)
	{
		if (count > 2305843009213693951ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 8ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (Native.IntPointerA*)memory;
	}

	/// <summary>
	/// Same 8-byte allocation steps as AllocateIntPointers, with the storage typed as control
	/// colors.
	/// </summary>
	internal static unsafe ForwardCurve.ControlColor* AllocateControlColors(Native.ControlColorSlot* allocator, ulong count)
	{
		if (count > 2305843009213693951ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 8ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (ForwardCurve.ControlColor*)memory;
	}

	/// <summary>
	/// Allocation for 56-byte vertical-line change records, with the same limit and 4096-byte split
	/// as the other 56-byte allocators.
	/// </summary>
	internal static unsafe VertLineChangeInfo* AllocateVertLineChanges(Native.VertLineAllocator* allocator, ulong count)
	{
		if (count > 329406144173384850ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 56ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (VertLineChangeInfo*)memory;
	}

	/// <summary>
	/// Destroys the record through the ListBaseB destroy routine on the same address.
	/// </summary>
	internal static unsafe void DestroyLayout16Record070(Native.NativeLayout16Record070* record)
	{
		DestroyListBaseB((Native.ListBaseB*)record);
	}

	internal static unsafe void DestroyLayout16Record064(Native.NativeLayout16Record064* record)
	{
		DestroyListBaseA((Native.ListBaseA*)record);
	}

	/// <summary>
	/// Returns the stream pointer it was given, without reading or changing the stream, so the
	/// no-op step can sit in a chain of stream operations with no effect.
	/// </summary>
	internal static unsafe boost.io.FormatStream** ApplyNoOp(boost.io.cf.No_Op* operation, boost.io.FormatStream** stream)
	{
		return stream;
	}

	internal static unsafe void PrepareSharedFormatStream(boost.SharedFormatStream* owner, boost.io.FormatStream* pointer)
	{
	}

	/// <summary>
	/// Frees the record through the free routine for its type; the 41 variant below follows the
	/// same steps.
	/// </summary>
	internal static unsafe void DestroyRecord24Bytes30(Native.Record24Bytes30* record)
	{
		FreeRecord24Bytes30(record);
	}

	internal static unsafe void DestroyRecord24Bytes41(Native.Record24Bytes41* record)
	{
		FreeRecord24Bytes41(record);
	}

	internal static unsafe void DestroyRecord32Bytes29(Native.Record32Bytes29* record)
	{
		FreeRecord24Bytes41((Native.Record24Bytes41*)record);
	}

	internal static unsafe uint* AllocateUInts(Native.UIntAllocator* allocator, ulong count)
	{
		if (count > 4611686018427387903ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 4ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (uint*)memory;
	}

	internal static unsafe void DestroyLayout24Record107(Native.NativeLayout24Record107* record)
	{
	}

	internal static unsafe void DestroyUIntRange(uint* first, uint* last, Native.UIntAllocator* allocator)
	{
	}

	internal static unsafe boost.io.detail.FormatItem* AllocateFormatItems(Native.FormatItemAllocator* allocator, ulong count)
	{
		if (count > 128102389400760775ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 144ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (boost.io.detail.FormatItem*)memory;
	}

	/// <summary>
	/// Destroys the optional through its base destroy routine, which handles the contained value.
	/// </summary>
	internal static unsafe void DestroyOptionalA(boost.OptionalA* optional)
	{
		DestroyOptionalBaseA((boost.optional_detail.OptionalBaseA*)optional);
	}

	/// <summary>
	/// Copies count bytes with memmove, which copies correctly even when the two ranges overlap,
	/// and returns destination as memmove does; a count of 0 copies nothing.
	/// </summary>
	internal static unsafe sbyte* MoveChars(sbyte* destination, sbyte* source, ulong count)
	{
		memmove((void*)destination, (void*)source, count);
		return destination;
	}

	internal static unsafe void delete(void* pointer, void* place, PlacementA.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// The instrument monitor document reports the general document runtime class as its base
	/// class.
	/// </summary>
	internal static unsafe CRuntimeClass* GetInstrumentMonitorDocBaseClass()
	{
		return GetDocumentRuntimeClass();
	}

	internal static unsafe ushort GetInstrumentMonitorDocKind(Monitor.CInstrumentMonitorDoc* document)
	{
		return 2;
	}

	/// <summary>
	/// Serializes the document by passing it and the same archive to the monitor-document base
	/// routine; that routine's result is returned, marshalled as a one-byte bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SerializeInstrumentMonitorDoc(Monitor.CInstrumentMonitorDoc* document, Archive* archive)
	{
		return SerializeMonitorDocBase((Monitor.MonitorDocBase*)document, archive);
	}

	internal static unsafe sbyte* GetWindowNameA(DotNet.Window.WindowHostA* window)
	{
		return null;
	}

	/// <summary>
	/// Takes the domain from the shared monitorManager when that is set; otherwise it asks the
	/// manager returned by CreateMonitorManager. Either way, GetManagerDomain reads the domain from
	/// the chosen manager, and the document argument plays no part.
	/// </summary>
	internal static unsafe QUAREVIACommon.DotNet.CDomain* GetMonitorDocDomain(Monitor.MonitorDocBase* document)
	{
		Monitor.CMonitorManager* manager;
		if (monitorManager != null)
		{
			manager = monitorManager;
		}
		else
		{
			manager = CreateMonitorManager();
		}
		return GetManagerDomain(manager);
	}

	/// <summary>
	/// Each of these three view-id getters returns its own fixed id for any instrument monitor
	/// view.
	/// </summary>
	internal static unsafe uint GetInstrumentMonitorViewIdA(Monitor.CInstrumentMonitorView* view)
	{
		return 36052u;
	}

	internal static unsafe uint GetInstrumentMonitorViewIdB(Monitor.CInstrumentMonitorView* view)
	{
		return 36054u;
	}

	internal static unsafe uint GetInstrumentMonitorViewIdC(Monitor.CInstrumentMonitorView* view)
	{
		return 36051u;
	}

	internal static unsafe CObject* CreateInstrumentMonitorView()
	{
		Monitor.CInstrumentMonitorView* memory = (Monitor.CInstrumentMonitorView*)@new(624ul);
		bool constructed = false;
		Monitor.CInstrumentMonitorView* view;
		try
		{
			view = memory != null ? ConstructInstrumentMonitorView(memory) : null;
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				___CxxCallUnwindDelDtor(&FreeMemory, (void*)memory);
			}
		}
		return (CObject*)view;
	}

	internal static unsafe CRuntimeClass* GetInstrumentMonitorViewBaseClass()
	{
		return GetViewRuntimeClass();
	}

	internal static unsafe ushort GetInstrumentMonitorViewKind(Monitor.CInstrumentMonitorView* view)
	{
		return 1;
	}

	/// <summary>
	/// The view limit is fixed at 10 for every instrument monitor view.
	/// </summary>
	internal static unsafe int GetInstrumentMonitorViewLimit(Monitor.InstrumentMonitorViewBase* view)
	{
		return 10;
	}

	internal static unsafe int GetViewWindowDefaultA(DotNet.Window.ViewWindowA* window)
	{
		return -1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetViewWindowFlagA(DotNet.Window.ViewWindowA* window)
	{
		return true;
	}

	/// <summary>
	/// Each of these message-map getters returns the fixed map of its own class, whatever the
	/// instance passed in.
	/// </summary>
	internal static unsafe AFX_MSGMAP* GetInstrumentMonitorViewBaseMessageMap(Monitor.InstrumentMonitorViewBase* view)
	{
		return GetInstrumentMonitorViewBaseThisMessageMap();
	}

	internal static unsafe AFX_MSGMAP* GetWindowBaseAMessageMap(DotNet.Window.WindowBaseA* window)
	{
		return GetWindowBaseAThisMessageMap();
	}

	internal static unsafe void ForwardViewWindowA(DotNet.Window.ViewWindowA* window)
	{
		HandleViewWindowA(window);
	}

	internal static unsafe void NoOpViewWindowA(DotNet.Window.ViewWindowA* window)
	{
	}

	internal static unsafe AFX_MSGMAP* GetViewWindowAMessageMap(DotNet.Window.ViewWindowA* window)
	{
		return GetViewWindowAThisMessageMap();
	}

	/// <summary>
	/// Null is accepted and ignored. Otherwise the listener is destroyed first and only then is its
	/// 8-byte block released with sized delete, because the destroy routine still needs the object
	/// in place.
	/// </summary>
	internal static unsafe void DeleteFormulaChangeListener(CQFormulaChangeListener* listener)
	{
		if (listener != null)
		{
			DestroyFormulaChangeListener(listener);
			delete((void*)listener, 8ul);
		}
	}

	/// <summary>
	/// Destroys the template holder through its template base's destroy routine on the same
	/// address.
	/// </summary>
	internal static unsafe void DestroyTemplateHolderA(QUAREVIACommon.DotNet.Template.TemplateHolderA* holder)
	{
		DestroyTemplateBaseA((QUAREVIACommon.DotNet.Template.TemplateBaseA*)holder);
	}

	internal static unsafe void DestroyObjectHolderA(boost.ObjectHolderA* holder)
	{
		DestroyObjectHolderBaseA((boost.ObjectHolderBaseA*)holder);
	}

	internal static unsafe void DestroyRecord24Bytes40(Native.Record24Bytes40* record)
	{
		FreeRecord24Bytes40(record);
	}

	internal static unsafe Native.Record24A* AllocateRecords24A(Native.Allocator24A* allocator, ulong count)
	{
		if (count > 768614336404564650ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 24ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (Native.Record24A*)memory;
	}

	internal static int _AfxInitManaged()
	{
		return 0;
	}

	/// <summary>
	/// The slot's 8 bytes hold a GCHandle stored as an integer. The explicit conversion rebuilds
	/// the GCHandle and Free releases it, so the managed target can be collected. The slot is then
	/// zeroed. The slot must hold a live handle: a zero value makes the conversion throw
	/// InvalidOperationException.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeBuySellButtonGcSlot(BuySellButtonGcSlot* slot)
	{
		nint pointer = new IntPtr(*(long*)slot);
		GCHandle handle = (GCHandle)pointer;
		handle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Same free-and-zero steps as FreeBuySellButtonGcSlot, applied to the enablement slot's
	/// GCHandle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeEnablementGcSlot(EnablementGcSlot* slot)
	{
		nint pointer = new IntPtr(*(long*)slot);
		GCHandle handle = (GCHandle)pointer;
		handle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Rebuilds the GCHandle from the slot without freeing it and casts its target to the account
	/// selector factory interface, so the slot keeps its handle. A target of any other type makes
	/// the cast throw InvalidCastException.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe QUAREVIA.Trading.UI.LegacyTradingControlsContract.AccountSelectorControl.IAccountSelectorFactory GetAccountSelectorFactory(AccountSelectorGcSlot* slot)
	{
		nint pointer = new IntPtr(*(long*)slot);
		GCHandle handle = (GCHandle)pointer;
		return (QUAREVIA.Trading.UI.LegacyTradingControlsContract.AccountSelectorControl.IAccountSelectorFactory)handle.Target;
	}

	/// <summary>
	/// Same free-and-zero steps as the other GC slot routines, for the account selector slot.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeAccountSelectorGcSlot(AccountSelectorGcSlot* slot)
	{
		nint pointer = new IntPtr(*(long*)slot);
		GCHandle handle = (GCHandle)pointer;
		handle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Same free-and-zero steps for the preference slot's GCHandle.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreePreferenceGcSlot(PreferenceGcSlot* slot)
	{
		nint pointer = new IntPtr(*(long*)slot);
		GCHandle handle = (GCHandle)pointer;
		handle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// The new handle is written to the slot before the old one is torn down, so the slot never
	/// points at a block that is being freed. Any previous handle first has its GCHandle freed and
	/// is then released as an 8-byte block. The new handle must not be the one already stored,
	/// because that block would be freed while the slot still holds it.
	/// </summary>
	internal static unsafe void ResetMetricReporter(Native.MetricReporterSlot* slot, DotNet.MetricReporter.CMetricReporterHandle* handle)
	{
		DotNet.MetricReporter.CMetricReporterHandle* previous = *(DotNet.MetricReporter.CMetricReporterHandle**)slot;
		*(DotNet.MetricReporter.CMetricReporterHandle**)slot = handle;
		if (previous != null)
		{
			FreeMetricReporterGcSlot((MetricReporterGcSlot*)previous);
			delete((void*)previous, 8ul);
		}
	}

	/// <summary>
	/// Same swap-then-free steps as ResetMetricReporter, for an enablement provider handle.
	/// </summary>
	internal static unsafe void ResetEnablementProvider(Native.EnablementProviderSlot* slot, DotNet.EnablementProvider.CEnablementProviderHandle* handle)
	{
		DotNet.EnablementProvider.CEnablementProviderHandle* previous = *(DotNet.EnablementProvider.CEnablementProviderHandle**)slot;
		*(DotNet.EnablementProvider.CEnablementProviderHandle**)slot = handle;
		if (previous != null)
		{
			FreeEnablementGcSlot((EnablementGcSlot*)previous);
			delete((void*)previous, 8ul);
		}
	}

	/// <summary>
	/// Tears down the handle the slot holds, freeing its GCHandle and then its 8-byte block; an
	/// empty slot does nothing.
	/// </summary>
	internal static unsafe void DestroyEnablementProviderSlot(Native.EnablementProviderSlot* slot)
	{
		DotNet.EnablementProvider.CEnablementProviderHandle* handle = *(DotNet.EnablementProvider.CEnablementProviderHandle**)slot;
		if (handle != null)
		{
			FreeEnablementGcSlot((EnablementGcSlot*)handle);
			delete((void*)handle, 8ul);
		}
	}

	/// <summary>
	/// Same swap-then-free steps, for an account selector factory handle.
	/// </summary>
	internal static unsafe void ResetAccountSelectorFactory(Native.AccountSelectorFactorySlot* slot, DotNet.AccountSelector.CAccountSelectorFactoryHandle* handle)
	{
		DotNet.AccountSelector.CAccountSelectorFactoryHandle* previous = *(DotNet.AccountSelector.CAccountSelectorFactoryHandle**)slot;
		*(DotNet.AccountSelector.CAccountSelectorFactoryHandle**)slot = handle;
		if (previous != null)
		{
			FreeAccountSelectorGcSlot((AccountSelectorGcSlot*)previous);
			delete((void*)previous, 8ul);
		}
	}

	/// <summary>
	/// Same teardown as DestroyEnablementProviderSlot, for the account selector factory slot.
	/// </summary>
	internal static unsafe void DestroyAccountSelectorFactorySlot(Native.AccountSelectorFactorySlot* slot)
	{
		DotNet.AccountSelector.CAccountSelectorFactoryHandle* handle = *(DotNet.AccountSelector.CAccountSelectorFactoryHandle**)slot;
		if (handle != null)
		{
			FreeAccountSelectorGcSlot((AccountSelectorGcSlot*)handle);
			delete((void*)handle, 8ul);
		}
	}

	/// <summary>
	/// Same swap-then-free steps, for a buy/sell button factory handle.
	/// </summary>
	internal static unsafe void ResetBuySellButtonFactory(Native.BuySellButtonFactorySlot* slot, FxQuoteboard.BuySellButton.CBuySellButtonFactoryHandle* handle)
	{
		FxQuoteboard.BuySellButton.CBuySellButtonFactoryHandle* previous = *(FxQuoteboard.BuySellButton.CBuySellButtonFactoryHandle**)slot;
		*(FxQuoteboard.BuySellButton.CBuySellButtonFactoryHandle**)slot = handle;
		if (previous != null)
		{
			FreeBuySellButtonGcSlot((BuySellButtonGcSlot*)previous);
			delete((void*)previous, 8ul);
		}
	}

	/// <summary>
	/// Same teardown as the other slot destroy routines, for the buy/sell button factory slot.
	/// </summary>
	internal static unsafe void DestroyBuySellButtonFactorySlot(Native.BuySellButtonFactorySlot* slot)
	{
		FxQuoteboard.BuySellButton.CBuySellButtonFactoryHandle* handle = *(FxQuoteboard.BuySellButton.CBuySellButtonFactoryHandle**)slot;
		if (handle != null)
		{
			FreeBuySellButtonGcSlot((BuySellButtonGcSlot*)handle);
			delete((void*)handle, 8ul);
		}
	}

	/// <summary>
	/// Same swap-then-free steps, for a component manager handle.
	/// </summary>
	internal static unsafe void ResetComponentManager(Native.ComponentManagerSlot* slot, DotNet.ComponentManager.CComponentManagerHandle* handle)
	{
		DotNet.ComponentManager.CComponentManagerHandle* previous = *(DotNet.ComponentManager.CComponentManagerHandle**)slot;
		*(DotNet.ComponentManager.CComponentManagerHandle**)slot = handle;
		if (previous != null)
		{
			FreeComponentManagerGcSlot((ComponentManagerGcSlot*)previous);
			delete((void*)previous, 8ul);
		}
	}

	/// <summary>
	/// Reads the wrapper held by the slot's GCHandle without freeing the handle. A target of
	/// another type makes the cast throw InvalidCastException.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe DotNet.CDotNetObjectWrapper<QUAREVIA.Trading.UI.LegacyTradingControlsContract.BuySellButton.IBuySellButtonFactory> GetBuySellButtonFactory(BuySellButtonGcSlot* slot)
	{
		nint pointer = new IntPtr(*(long*)slot);
		GCHandle handle = (GCHandle)pointer;
		return (DotNet.CDotNetObjectWrapper<QUAREVIA.Trading.UI.LegacyTradingControlsContract.BuySellButton.IBuySellButtonFactory>)handle.Target;
	}

	/// <summary>
	/// Same read-without-free steps as GetBuySellButtonFactory, returning the enablement provider
	/// wrapper.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe DotNet.CDotNetObjectWrapper<QUAREVIA.Framework.Service.EnablementsContract.IEnablementProvider> GetEnablementProvider(EnablementGcSlot* slot)
	{
		nint pointer = new IntPtr(*(long*)slot);
		GCHandle handle = (GCHandle)pointer;
		return (DotNet.CDotNetObjectWrapper<QUAREVIA.Framework.Service.EnablementsContract.IEnablementProvider>)handle.Target;
	}

	/// <summary>
	/// Takes the manager pointer out of source and zeroes source before passing the pointer on, so
	/// source no longer refers to it. ResetPortfolioManager then installs the pointer in target.
	/// Target is returned so assignments can chain.
	/// </summary>
	internal static unsafe Native.PortfolioManagerSlot* MoveAssignPortfolioManager(Native.PortfolioManagerSlot* target, Native.PortfolioManagerSlot* source)
	{
		DotNet.PortfolioManager.CPortfolioManager* manager = *(DotNet.PortfolioManager.CPortfolioManager**)source;
		*(long*)source = 0L;
		ResetPortfolioManager(target, manager);
		return target;
	}

	internal static unsafe void PrepareSharedPortfolioManager(boost.SharedPortfolioManager* owner, DotNet.PortfolioManager.CPortfolioManager* pointer)
	{
	}

	internal static unsafe void PrepareSharedSystemMessageSender(boost.SharedSystemMessageSender* owner, DotNet.SystemMessageSender.CSystemMessageSender* pointer)
	{
	}

	internal static unsafe void* GetUntypedDeleterG(boost.detail.CountedImplG* counted)
	{
		return null;
	}

	internal static unsafe void* GetDeleterG(boost.detail.CountedImplG* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetLocalDeleterG(boost.detail.CountedImplG* counted, type_info* type)
	{
		return null;
	}

	/// <summary>
	/// A null handle does nothing. Otherwise the handle's GCHandle is freed before the 8-byte block
	/// itself is released.
	/// </summary>
	internal static unsafe void DeletePreferenceManagerHandle(DotNet.PreferenceManager.CPreferenceManagerHandle* handle)
	{
		if (handle != null)
		{
			FreePreferenceGcSlot((PreferenceGcSlot*)handle);
			delete((void*)handle, 8ul);
		}
	}

	/// <summary>
	/// Same take-and-clear steps as MoveAssignPortfolioManager, ending in ResetMonitorManager.
	/// </summary>
	internal static unsafe Native.MonitorManagerSlot* MoveAssignMonitorManager(Native.MonitorManagerSlot* target, Native.MonitorManagerSlot* source)
	{
		Monitor.CMonitorManager* manager = *(Monitor.CMonitorManager**)source;
		*(long*)source = 0L;
		ResetMonitorManager(target, manager);
		return target;
	}

	/// <summary>
	/// Same take-and-clear steps, ending in ResetSystemWidePreferences.
	/// </summary>
	internal static unsafe Native.SystemWidePreferencesSlot* MoveAssignSystemWidePreferences(Native.SystemWidePreferencesSlot* target, Native.SystemWidePreferencesSlot* source)
	{
		DotNet.Preferences.CSystemWidePreferencesProxy* preferences = *(DotNet.Preferences.CSystemWidePreferencesProxy**)source;
		*(long*)source = 0L;
		ResetSystemWidePreferences(target, preferences);
		return target;
	}

	/// <summary>
	/// Same take-and-clear steps, ending in ResetAoObjectsFactory.
	/// </summary>
	internal static unsafe Native.AoObjectsFactorySlot* MoveAssignAoObjectsFactory(Native.AoObjectsFactorySlot* target, Native.AoObjectsFactorySlot* source)
	{
		DotNet.AoObjectsFactory.CAoObjectsFactory* factory = *(DotNet.AoObjectsFactory.CAoObjectsFactory**)source;
		*(long*)source = 0L;
		ResetAoObjectsFactory(target, factory);
		return target;
	}

	/// <summary>
	/// Allocates a 1520-byte block for the portfolio document and constructs it in place. It uses
	/// the same guard as CreateInstrumentMonitorView: if the constructor throws, the block goes
	/// back through FreeMemory, and a null block yields null.
	/// </summary>
	internal static unsafe CObject* CreatePortfolioMonitorDoc()
	{
		Monitor.CPortfolioMonitorDoc* memory = (Monitor.CPortfolioMonitorDoc*)@new(1520ul);
		bool constructed = false;
		Monitor.CPortfolioMonitorDoc* document;
		try
		{
			document = memory != null ? ConstructPortfolioMonitorDoc(memory) : null;
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				___CxxCallUnwindDelDtor(&FreeMemory, (void*)memory);
			}
		}
		return (CObject*)document;
	}

	internal static unsafe CRuntimeClass* GetPortfolioMonitorDocBaseClass()
	{
		return GetDocumentRuntimeClass();
	}

	/// <summary>
	/// The document kind is the fixed value 3 for any portfolio monitor document.
	/// </summary>
	internal static unsafe ushort GetPortfolioMonitorDocKind(Monitor.CPortfolioMonitorDoc* document)
	{
		return 3;
	}

	/// <summary>
	/// Applies the setting that GetPortfolioMonitorDocSetting reads for this document before
	/// UpdateDocument runs, so the update works with the setting just applied.
	/// </summary>
	internal static unsafe void RefreshPortfolioMonitorDoc(Monitor.CPortfolioMonitorDoc* document)
	{
		ApplyDocumentSetting((QUAREVIADoc*)document, GetPortfolioMonitorDocSetting(document));
		UpdateDocument((QUAREVIADoc*)document);
	}

	/// <summary>
	/// Passes the custom view name to the shared document routine, treating the portfolio document
	/// as its document base.
	/// </summary>
	internal static unsafe void SetPortfolioMonitorCustomViewName(Monitor.CPortfolioMonitorDoc* document, ATL.StringW* customViewName)
	{
		SetDocumentCustomViewName((QUAREVIADoc*)document, customViewName);
	}

	/// <summary>
	/// Drops one reference through intrusive_ptr_release when the stored pointer is nonzero; a zero
	/// pointer releases nothing.
	/// </summary>
	internal static unsafe void ReleaseIntrusivePointer(boost.IntrusivePointerA* owner)
	{
		ulong pointer = (ulong)(*(long*)owner);
		if (pointer != 0ul)
		{
			intrusive_ptr_release(pointer);
		}
	}

	internal static unsafe sbyte* GetWindowNameB(DotNet.Window.WindowHostB* window)
	{
		return null;
	}

	/// <summary>
	/// Stores the node address in the iterator's first field and returns the same iterator.
	/// </summary>
	internal static unsafe Native.NativeLayout8Record076* ConstructListIterator(Native.NativeLayout8Record076* iterator, Native.NativeLayout56Record044* node, Native.NativeLayout16Record091* list)
	{
		*(Native.NativeLayout56Record044**)iterator = node;
		return iterator;
	}

	/// <summary>
	/// Creates the head node through the list, viewed as its node allocator, and writes the
	/// returned address into the list's first 8 bytes.
	/// </summary>
	internal static unsafe void InitializeListA(Native.ListA* list)
	{
		*(long*)list = (long)CreateListHeadA((Native.ListNodeAllocatorA*)list);
	}

	/// <summary>
	/// Chooses a manager the same way as GetMonitorDocDomain: the shared monitorManager if set,
	/// otherwise the one from CreateMonitorManager. The domain is read from that manager.
	/// </summary>
	internal static unsafe QUAREVIACommon.DotNet.CDomain* GetMonitorViewDomain(Monitor.MonitorDocBaseB* document)
	{
		Monitor.CMonitorManager* manager;
		if (monitorManager != null)
		{
			manager = monitorManager;
		}
		else
		{
			manager = CreateMonitorManager();
		}
		return GetManagerDomain(manager);
	}

	/// <summary>
	/// Allocation for 56-byte list nodes, with the same limit and 4096-byte split as the other
	/// 56-byte allocators.
	/// </summary>
	internal static unsafe Native.NativeLayout56Record044* AllocateLayout56Record044(Native.ListNodeAllocatorA* allocator, ulong count)
	{
		if (count > 329406144173384850ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 56ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (Native.NativeLayout56Record044*)memory;
	}

	internal static unsafe void DestroyLayout16Record066(Native.NativeLayout16Record066* record)
	{
		DestroyListBaseC((Native.ListBaseC*)record);
	}

	internal static unsafe uint GetPortfolioMonitorViewIdA(Monitor.CPortfolioMonitorView* view)
	{
		return 36099u;
	}

	internal static unsafe uint GetPortfolioMonitorViewIdB(Monitor.CPortfolioMonitorView* view)
	{
		return 36589u;
	}

	internal static unsafe uint GetPortfolioMonitorViewIdC(Monitor.CPortfolioMonitorView* view)
	{
		return 36098u;
	}

	/// <summary>
	/// Allocates a 760-byte block for the portfolio view and constructs it in place. If the
	/// constructor throws, the finally block releases the block through FreeMemory, and a null
	/// block yields null.
	/// </summary>
	internal static unsafe CObject* CreatePortfolioMonitorView()
	{
		Monitor.CPortfolioMonitorView* memory = (Monitor.CPortfolioMonitorView*)@new(760ul);
		bool constructed = false;
		Monitor.CPortfolioMonitorView* view;
		try
		{
			view = memory != null ? ConstructPortfolioMonitorView(memory) : null;
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				___CxxCallUnwindDelDtor(&FreeMemory, (void*)memory);
			}
		}
		return (CObject*)view;
	}

	internal static unsafe CRuntimeClass* GetPortfolioMonitorViewBaseClass()
	{
		return GetViewRuntimeClass();
	}

	internal static unsafe AFX_MSGMAP* GetPortfolioMonitorViewMessageMap(Monitor.CPortfolioMonitorView* view)
	{
		return GetPortfolioMonitorViewThisMessageMap();
	}

	internal static unsafe ushort GetPortfolioMonitorViewKind(Monitor.CPortfolioMonitorView* view)
	{
		return 1;
	}

	internal static unsafe void NotifyPortfolioMonitorSymbol(Monitor.CPortfolioMonitorView* view, ATL.StringW* symbol)
	{
		HandlePortfolioMonitorSymbol(view, symbol);
	}

	internal static unsafe void ForwardPortfolioMonitorViewBase(Monitor.CPortfolioMonitorView* view)
	{
		HandlePortfolioMonitorViewBase((Monitor.PortfolioMonitorViewBase*)view);
	}

	internal static unsafe void InvokePortfolioMonitorGlobalHandler(Monitor.CPortfolioMonitorView* view)
	{
		InvokeGlobalHandler();
	}

	internal static unsafe void ForwardPortfolioMonitorView(Monitor.CPortfolioMonitorView* view)
	{
		HandlePortfolioMonitorView(view);
	}

	/// <summary>
	/// Picks one of two fixed ids from CheckWindowBaseB on the view's window base: a true result
	/// gives 36263 and a false result gives 36264.
	/// </summary>
	internal static unsafe int GetPortfolioMonitorStateId(Monitor.CPortfolioMonitorView* view)
	{
		int id;
		if (!CheckWindowBaseB((DotNet.Window.WindowBaseB*)view))
		{
			id = 36264;
		}
		else
		{
			id = 36263;
		}
		return id;
	}

	internal static unsafe int GetPortfolioMonitorViewLimit(Monitor.PortfolioMonitorViewBase* view)
	{
		return 10;
	}

	internal static unsafe int GetViewWindowDefaultB(DotNet.Window.ViewWindowB* window)
	{
		return -1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetViewWindowFlagB(DotNet.Window.ViewWindowB* window)
	{
		return true;
	}

	internal static unsafe void DestroyRecord24Bytes09(Native.Record24Bytes09* record)
	{
		FreeRecord24Bytes09(record);
	}

	internal static unsafe AFX_MSGMAP* GetPortfolioMonitorViewBaseMessageMap(Monitor.PortfolioMonitorViewBase* view)
	{
		return GetPortfolioMonitorViewBaseThisMessageMap();
	}

	internal static unsafe AFX_MSGMAP* GetWindowBaseBMessageMap(DotNet.Window.WindowBaseB* window)
	{
		return GetWindowBaseBThisMessageMap();
	}

	internal static unsafe void ForwardViewWindowB(DotNet.Window.ViewWindowB* window)
	{
		HandleViewWindowB(window);
	}

	internal static unsafe void NoOpViewWindowB(DotNet.Window.ViewWindowB* window)
	{
	}

	internal static unsafe AFX_MSGMAP* GetViewWindowBMessageMap(DotNet.Window.ViewWindowB* window)
	{
		return GetViewWindowBThisMessageMap();
	}

	/// <summary>
	/// Same take-and-clear steps as the other move-assign routines, ending in
	/// ResetTradingContextManager.
	/// </summary>
	internal static unsafe Native.TradingContextManagerSlot* MoveAssignTradingContextManager(Native.TradingContextManagerSlot* target, Native.TradingContextManagerSlot* source)
	{
		DotNet.TradingContextManager.CTradingContextManager* manager = *(DotNet.TradingContextManager.CTradingContextManager**)source;
		*(long*)source = 0L;
		ResetTradingContextManager(target, manager);
		return target;
	}

	/// <summary>
	/// Destroys the slot by freeing it through the 24-byte record routine for its type.
	/// </summary>
	internal static unsafe void DestroySlotBase(boost.signals2.slot_base* slot)
	{
		FreeRecord24Bytes31((Native.Record24Bytes31*)slot);
	}

	internal static unsafe void DestroyObjectHolderB(boost.ObjectHolderB* holder)
	{
		DestroyObjectHolderBaseB((boost.ObjectHolderBaseB*)holder);
	}

	/// <summary>
	/// This record and the 071 record below are both destroyed through the TreeBaseA routine.
	/// </summary>
	internal static unsafe void DestroyLayout16Record061(Native.NativeLayout16Record061* record)
	{
		DestroyTreeBaseA((Native.TreeBaseA*)record);
	}

	internal static unsafe void DestroyLayout16Record071(Native.NativeLayout16Record071* record)
	{
		DestroyTreeBaseA((Native.TreeBaseA*)record);
	}

	internal static unsafe void DestroyTreeC(Native.TreeC* tree)
	{
		FreeTreeC(tree);
	}

	/// <summary>
	/// Frees the owned record when the owner's stored address is nonzero; zero means nothing is
	/// owned.
	/// </summary>
	internal static unsafe void ReleaseOwnedRecord24Bytes31(Native.OwnedRecord31* owner)
	{
		ulong pointer = (ulong)(*(long*)owner);
		if (pointer != 0ul)
		{
			FreeRecord24Bytes31((Native.Record24Bytes31*)pointer);
		}
	}

	internal static unsafe void* GetUntypedDeleterH(boost.detail.CountedImplH* counted)
	{
		return null;
	}

	internal static unsafe void* GetDeleterH(boost.detail.CountedImplH* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe void* GetLocalDeleterH(boost.detail.CountedImplH* counted, type_info* type)
	{
		return null;
	}

	internal static unsafe Native.Record32A* AllocateRecords32A(Native.Allocator32A* allocator, ulong count)
	{
		if (count > 576460752303423487ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 32ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (Native.Record32A*)memory;
	}

	/// <summary>
	/// Allocation for 56-byte records, with the same limit and 4096-byte split as the other 56-byte
	/// allocators.
	/// </summary>
	internal static unsafe Native.NativeLayout56Record051* AllocateLayout56Record051(Native.Allocator56C* allocator, ulong count)
	{
		if (count > 329406144173384850ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 56ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (Native.NativeLayout56Record051*)memory;
	}

	internal static unsafe void PrepareSharedConnectionBody(boost.SharedConnectionBody* owner, boost.signals2.detail.ConnectionBodyA* pointer)
	{
	}

	internal static unsafe void PrepareSharedInvocationState(boost.SharedInvocationState* owner, boost.signals2.detail.SignalImplA.invocation_state* pointer)
	{
	}

	internal static unsafe void NoOpInvocationState(boost.signals2.detail.SignalImplA.invocation_state* state)
	{
	}

	internal static unsafe void NoOpConnectionBody(boost.signals2.detail.ConnectionBodyA* body)
	{
	}

	/// <summary>
	/// Null is ignored; only a non-null signal object is passed to its destroy routine.
	/// </summary>
	internal static unsafe void DeleteSignalObjectA(boost.signals2.detail.SignalObjectA* signalObject)
	{
		if (signalObject != null)
		{
			DestroySignalObjectA(signalObject, 1u);
		}
	}

	/// <summary>
	/// Destroys the function buffer by treating it as the monitor lambda it stores and running that
	/// lambda's destroy routine.
	/// </summary>
	internal static unsafe void DestroyBoundFunctionB(boost.detail.function.function_buffer* functionObject)
	{
		DestroyMonitorLambda((Monitor.MonitorLambdaScope.__l2.LambdaA*)functionObject);
	}

	internal static unsafe boost.Record24B* AllocateRecords24B(Native.Allocator24B* allocator, ulong count)
	{
		if (count > 768614336404564650ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 24ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (boost.Record24B*)memory;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetDefaultFlag()
	{
		return false;
	}

	internal static unsafe void DestroyObjectC(boost.ObjectC* value)
	{
	}

	internal static void DoNothing()
	{
	}

	/// <summary>
	/// Destroys the connection through the weak-pointer destroy routine on the same address.
	/// </summary>
	internal static unsafe void DestroyConnection(boost.signals2.connection* connection)
	{
		DestroyWeakPointerA((boost.WeakPointerA*)connection);
	}

	internal static unsafe void DestroyObjectD(boost.ObjectD* value)
	{
	}

	internal static unsafe void DestroySignalMembers(boost.signals2.detail.SignalImplB.members_type* members)
	{
	}

	internal static unsafe boost.Record16A* AllocateRecords16A(Native.Allocator16A* allocator, ulong count)
	{
		if (count > 1152921504606846975ul)
		{
			ThrowBadArrayLength();
		}
		ulong size = count * 16ul;
		void* memory;
		if (size >= 4096ul)
		{
			memory = AllocateAligned(size);
		}
		else if (size != 0ul)
		{
			memory = @new(size);
		}
		else
		{
			memory = null;
		}
		return (boost.Record16A*)memory;
	}

	internal static unsafe void delete(void* pointer, void* place, PlacementB.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Registers RunExitHandler through _atexit_m, so it runs with the module's exit handlers.
	/// </summary>
	internal static unsafe void RegisterExitHandler()
	{
		_atexit_m(&RunExitHandler);
	}

	/// <summary>
	/// Each study parameter destroy routine here forwards to the StudyParmDef destroy routine on
	/// the same address.
	/// </summary>
	internal static unsafe void DestroyStudyTextPropertiesParm(StudyTextPropertiesParm* parameter)
	{
		DestroyStudyParmDef((StudyParmDef*)parameter);
	}

	internal static unsafe void DestroyStudyColorParm(StudyColorParm* parameter)
	{
		DestroyStudyParmDef((StudyParmDef*)parameter);
	}

	internal static unsafe void DestroyStudyAutoTradeParm(StudyAutoTradeParm* parameter)
	{
		DestroyStudyParmDef((StudyParmDef*)parameter);
	}

	internal static unsafe void DestroyStudyTimeParm(StudyTimeParm* parameter)
	{
		DestroyStudyParmDef((StudyParmDef*)parameter);
	}
}
