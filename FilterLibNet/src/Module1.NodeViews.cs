/*
 * Gives typed access to raw native memory laid out as containers. Most methods reinterpret a
 * pointer as another structure type, read or write words at fixed byte offsets, zero vector
 * headers, or move and release owning pointer slots. Every pointer is stored and compared as a
 * 32-bit int, so each layout here assumes 4-byte pointers. Owning slots use zero as empty: the
 * Move methods zero their source, and the Destroy methods and range loops skip zero, so a
 * moved-from slot is not released a second time. Node and tree frees pass a fixed 12 or 32 to
 * FreeAligned.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Xml.Serialization;
using ATL;
using brarerix.filter.@base;

internal partial class Module1
{
	/// <summary>
	/// Returns the same address as an untyped pointer; nothing is read or changed.
	/// </summary>
	internal unsafe static void* ListNodeAsVoid(std.ListNodeBase* self)
	{
		return self;
	}

	/// <summary>
	/// Stores _Ptr as a 32-bit word at byte 36 of the node. Get, IsSelf and IsNull for this node
	/// kind all read that same word, so the four must keep agreeing on offset 36.
	/// </summary>
	internal unsafe static void SetListNodeLink(std.ListNodeBase* self, std.ListNodeRef* _Ptr)
	{
		*(int*)((byte*)self + 36) = (int)_Ptr;
	}

	/// <summary>
	/// Reads back the word that SetListNodeLink wrote and retypes it as a pointer. A field that was
	/// never set yields whatever bytes are already there.
	/// </summary>
	internal unsafe static std.ListNodeRef* GetListNodeLink(std.ListNodeBase* self)
	{
		return (std.ListNodeRef*)(*(int*)((byte*)self + 36));
	}

	/// <summary>
	/// True when the link word at byte 36 holds the node's own address. For a node at 0x1000, the
	/// stored word must be 0x1000.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsListNodeLinkSelf(std.ListNodeBase* self)
	{
		return *(int*)((byte*)self + 36) == (int)self;
	}

	/// <summary>
	/// True when the link word at byte 36 is zero. This is a separate state from the self-link that
	/// IsListNodeLinkSelf tests.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsListNodeLinkNull(std.ListNodeBase* self)
	{
		return *(int*)((byte*)self + 36) == 0;
	}

	/// <summary>
	/// The Alt, Map, Set and Multi groups below repeat the List group: the same link word at byte
	/// 36 and the same self and zero tests. Only the pointer types differ.
	/// </summary>
	internal unsafe static void* AltNodeAsVoid(std.AltNodeBase* self)
	{
		return self;
	}

	/// <summary>
	/// Writes the Alt link as a 32-bit word at byte 36, the word that the three Alt readers below
	/// check.
	/// </summary>
	internal unsafe static void SetAltNodeLink(std.AltNodeBase* self, std.AltNodeRef* _Ptr)
	{
		*(int*)((byte*)self + 36) = (int)_Ptr;
	}

	internal unsafe static std.AltNodeRef* GetAltNodeLink(std.AltNodeBase* self)
	{
		return (std.AltNodeRef*)(*(int*)((byte*)self + 36));
	}

	/// <summary>
	/// Compares the link word with the node's own address, as IsListNodeLinkSelf does.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsAltNodeLinkSelf(std.AltNodeBase* self)
	{
		return *(int*)((byte*)self + 36) == (int)self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsAltNodeLinkNull(std.AltNodeBase* self)
	{
		return *(int*)((byte*)self + 36) == 0;
	}

	/// <summary>
	/// Map nodes follow the same layout rule as the List group, with the link at byte 36.
	/// </summary>
	internal unsafe static void* MapNodeAsVoid(std.MapNodeBase* self)
	{
		return self;
	}

	internal unsafe static void SetMapNodeLink(std.MapNodeBase* self, std.MapNodeRef* _Ptr)
	{
		*(int*)((byte*)self + 36) = (int)_Ptr;
	}

	internal unsafe static std.MapNodeRef* GetMapNodeLink(std.MapNodeBase* self)
	{
		return (std.MapNodeRef*)(*(int*)((byte*)self + 36));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsMapNodeLinkSelf(std.MapNodeBase* self)
	{
		return *(int*)((byte*)self + 36) == (int)self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsMapNodeLinkNull(std.MapNodeBase* self)
	{
		return *(int*)((byte*)self + 36) == 0;
	}

	/// <summary>
	/// Set nodes are addressed through NativeIntValueAccessor pointers, but the link still lives at
	/// byte 36 of that address.
	/// </summary>
	internal unsafe static void* SetNodeAsVoid(std.NativeIntValueAccessor* self)
	{
		return self;
	}

	internal unsafe static void SetSetNodeLink(std.NativeIntValueAccessor* self, std.SetNodeRef* _Ptr)
	{
		*(int*)((byte*)self + 36) = (int)_Ptr;
	}

	internal unsafe static std.SetNodeRef* GetSetNodeLink(std.NativeIntValueAccessor* self)
	{
		return (std.SetNodeRef*)(*(int*)((byte*)self + 36));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsSetNodeLinkSelf(std.NativeIntValueAccessor* self)
	{
		// The comparison uses the accessor's address itself, so the accessor pointer must be the
		// node's start for the self test to hold.
		return *(int*)((byte*)self + 36) == (int)self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsSetNodeLinkNull(std.NativeIntValueAccessor* self)
	{
		return *(int*)((byte*)self + 36) == 0;
	}

	/// <summary>
	/// Multi nodes are the last copy of the link-at-byte-36 pattern.
	/// </summary>
	internal unsafe static void* MultiNodeAsVoid(std.MultiNodeBase* self)
	{
		return self;
	}

	internal unsafe static void SetMultiNodeLink(std.MultiNodeBase* self, std.MultiNodeRef* _Ptr)
	{
		*(int*)((byte*)self + 36) = (int)_Ptr;
	}

	internal unsafe static std.MultiNodeRef* GetMultiNodeLink(std.MultiNodeBase* self)
	{
		return (std.MultiNodeRef*)(*(int*)((byte*)self + 36));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsMultiNodeLinkSelf(std.MultiNodeBase* self)
	{
		return *(int*)((byte*)self + 36) == (int)self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsMultiNodeLinkNull(std.MultiNodeBase* self)
	{
		return *(int*)((byte*)self + 36) == 0;
	}

	/// <summary>
	/// Zeros bytes 0 to 7 as two 4-byte words and returns self so the call can be chained; bytes
	/// past 7 keep their old contents.
	/// </summary>
	internal unsafe static std.BufferOwner* ClearHeaderPair(std.BufferOwner* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// Only reinterprets the pointer: the same address comes back under another type. The caller
	/// must read only fields that both views lay out alike.
	/// </summary>
	internal unsafe static std.NodeCoreView* NoAsNs(std.NodeCore* self)
	{
		return (std.NodeCoreView*)(void*)(byte*)self;
	}

	/// <summary>
	/// Same cast as NoAsNs, so both return identical addresses.
	/// </summary>
	internal unsafe static std.NodeCoreView* NoAsNsView(std.NodeCore* self)
	{
		return (std.NodeCoreView*)(void*)(byte*)self;
	}

	/// <summary>
	/// Returns the node's address unchanged, viewed as a byte buffer.
	/// </summary>
	internal unsafe static std.ByteBuffer* NoAsByteBuffer(std.NodeCore* self)
	{
		return (std.ByteBuffer*)(void*)(byte*)self;
	}

	internal unsafe static std.ByteBuffer* NoAsByteBufferView(std.NodeCore* self)
	{
		return (std.ByteBuffer*)(void*)(byte*)self;
	}

	/// <summary>
	/// Returns 4294967295 (uint.MaxValue) whatever self is, so no uint size can ever exceed it.
	/// </summary>
	internal unsafe static uint ByteBufferMaxSize(std.ByteBuffer* self)
	{
		return 4294967295u;
	}

	internal unsafe static std.AllocView* AllocTagAsView(std.AllocTag2* self)
	{
		return (std.AllocView*)(void*)(byte*)self;
	}

	/// <summary>
	/// Hands _Ptr, _Count and a fixed 12 to FreeAligned; self is not used.
	/// </summary>
	internal unsafe static void FreeNodeBlock(std.NodeAllocator* self, std.NodeBlock* _Ptr, uint _Count)
	{
		FreeAligned(_Ptr, _Count, 12u);
	}

	/// <summary>
	/// Points at the uint at byte 4 of the header, so callers read or write that field in place.
	/// </summary>
	internal unsafe static uint* NodeVectorSizeField(std.NodeVectorHeader* self)
	{
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static std.NodeAllocator* NodeVectorAsAllocator(std.NodeVectorHeader* self)
	{
		// The header's start is reused as the allocator view, so the result equals self.
		return (std.NodeAllocator*)(void*)(byte*)self;
	}

	internal unsafe static void FreeNodeBlockSingle(std.NodeAllocHandle* self, std.NodeBlock* _Pnode)
	{
		// Single-node form of FreeNodeBlock, with a count of 1 and the same 12.
		FreeAligned(_Pnode, 1u, 12u);
	}

	internal unsafe static std.EmptyHeader* RefVectorAsView(std.FloatBufferHolder* self)
	{
		return (std.EmptyHeader*)(void*)(byte*)self;
	}

	internal unsafe static std.EmptyHeader* RefVectorAsViewAlt(std.FloatBufferHolder* self)
	{
		return (std.EmptyHeader*)(void*)(byte*)self;
	}

	/// <summary>
	/// Returns the address of the word at byte 8 as a float-pointer slot. After InitFloatVector
	/// zeros bytes 0 to 11, this slot holds null.
	/// </summary>
	internal unsafe static float** FloatVectorDataField(std.FloatBufferPair* self)
	{
		return (float**)(void*)((byte*)self + 8);
	}

	internal unsafe static std.ColorBuffer* ColorVectorAsBuffer(std.ColorVector* self)
	{
		// Returns the same address under the buffer view; ColorVectorAsBufferAlt below gives an
		// identical result.
		return (std.ColorBuffer*)(void*)(byte*)self;
	}

	internal unsafe static std.ImageAllocator* ColorVectorAsAllocator(std.ColorVector* self)
	{
		return (std.ImageAllocator*)(void*)(byte*)self;
	}

	internal unsafe static std.ColorBuffer* ColorAllocHandleAsBuffer(std.ColorAllocHandle* self)
	{
		return (std.ColorBuffer*)(void*)(byte*)self;
	}

	internal unsafe static FilterLibNet.list_param_proxy** ListParamArrayPointers(std.ImageSlot* self)
	{
		// Treats the slot's memory as an array of proxy pointers, so element i sits 4*i bytes in.
		return (FilterLibNet.list_param_proxy**)self;
	}

	internal unsafe static FilterLibNet.bool_param_proxy** BoolParamArrayPointers(std.BoolParamArray* self)
	{
		return (FilterLibNet.bool_param_proxy**)self;
	}

	/// <summary>
	/// The input type's name differs from the float proxy kind returned; only the address carries
	/// over.
	/// </summary>
	internal unsafe static FilterLibNet.float_param_proxy** FloatParamArrayPointers(std.BoolParamAllocator* self)
	{
		return (FilterLibNet.float_param_proxy**)self;
	}

	/// <summary>
	/// As above, an int proxy array is read from the start of a FloatParamAllocator.
	/// </summary>
	internal unsafe static FilterLibNet.int_param_proxy** IntParamArrayPointers(std.FloatParamAllocator* self)
	{
		return (FilterLibNet.int_param_proxy**)self;
	}

	internal unsafe static std.JcAllocatorHolder* ListParamVectorAsBuffer(std.IntParamAllocator* self)
	{
		// The buffer view and the allocator view of the same vector both start at self.
		return (std.JcAllocatorHolder*)(void*)(byte*)self;
	}

	internal unsafe static std.IntParamVector* ListParamVectorAsAllocator(std.IntParamAllocator* self)
	{
		return (std.IntParamVector*)(void*)(byte*)self;
	}

	internal unsafe static std.JcAllocatorHolder* ListParamAllocHandleAsBuffer(std.JcSlots* self)
	{
		return (std.JcAllocatorHolder*)(void*)(byte*)self;
	}

	internal unsafe static std.BoolParamBuffer* BoolParamVectorAsBuffer(std.BoolParamVector* self)
	{
		// Returns the bool vector's address unchanged; the matching allocator view below also
		// starts at self.
		return (std.BoolParamBuffer*)(void*)(byte*)self;
	}

	internal unsafe static std.BoolAllocator* BoolParamVectorAsAllocator(std.BoolParamVector* self)
	{
		return (std.BoolAllocator*)(void*)(byte*)self;
	}

	internal unsafe static std.BoolParamBuffer* BoolParamAllocHandleAsBuffer(std.BoolParamAllocHandle* self)
	{
		return (std.BoolParamBuffer*)(void*)(byte*)self;
	}

	internal unsafe static std.BoolHeader* FloatParamVectorAsBuffer(std.FloatParamVector* self)
	{
		// Returns the float vector's address unchanged under the BoolHeader view.
		return (std.BoolHeader*)(void*)(byte*)self;
	}

	internal unsafe static std.FloatAllocatorRef* FloatParamVectorAsAllocator(std.FloatParamVector* self)
	{
		return (std.FloatAllocatorRef*)(void*)(byte*)self;
	}

	internal unsafe static std.BoolHeader* FloatParamAllocHandleAsBuffer(std.FloatParamAllocHandle* self)
	{
		return (std.BoolHeader*)(void*)(byte*)self;
	}

	internal unsafe static std.FloatHeader* IntParamVectorAsBuffer(std.IntParamVector2* self)
	{
		// Returns the int vector's address unchanged under the FloatHeader view.
		return (std.FloatHeader*)(void*)(byte*)self;
	}

	internal unsafe static std.IntAllocator* IntParamVectorAsAllocator(std.IntParamVector2* self)
	{
		return (std.IntAllocator*)(void*)(byte*)self;
	}

	internal unsafe static std.FloatHeader* IntParamAllocHandleAsBuffer(std.IntParamAllocHandle* self)
	{
		return (std.FloatHeader*)(void*)(byte*)self;
	}

	internal unsafe static std.IntHeader* TokenVectorAsBuffer(std.HandleAllocatorB* self)
	{
		// The Alt form below performs the same cast.
		return (std.IntHeader*)(void*)(byte*)self;
	}

	internal unsafe static std.IntHeader* TokenVectorAsBufferAlt(std.HandleAllocatorB* self)
	{
		return (std.IntHeader*)(void*)(byte*)self;
	}

	internal unsafe static void FreeTokenBlock(std.TokenAllocator* self, std.NodeBlock12Pointer* _Ptr, uint _Count)
	{
		// Token blocks are released like node blocks: _Count elements passed to FreeAligned with
		// the constant 12.
		FreeAligned(_Ptr, _Count, 12u);
	}

	internal unsafe static uint* TokenVectorSizeField(std.NodeBlock12Holder* self)
	{
		// Returns the uint at byte 4 of the holder, mirroring NodeVectorSizeField.
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static std.TokenNodeRef* TokenVectorAsNodeRef(std.NodeBlock12Holder* self)
	{
		return (std.TokenNodeRef*)(void*)(byte*)self;
	}

	internal unsafe static std.TokenAllocator* TokenVectorAsAllocator(std.NodeBlock12Holder* self)
	{
		return (std.TokenAllocator*)(void*)(byte*)self;
	}

	/// <summary>
	/// Runs cuc on the payload at byte 8 of the node, then frees the node. The payload must be
	/// handled first, because after FreeAligned takes back the 12-byte block its contents can no
	/// longer be reached.
	/// </summary>
	internal unsafe static void FreeTokenSequenceNode(std.TokenSequence* self, std.NodeBlock12Pointer* _Pnode)
	{
		cuc((std.FactoryHolderRef*)((byte*)_Pnode + 8));
		FreeAligned(_Pnode, 1u, 12u);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool EndMarkerNotEqual(std.EndMarker* self, std.EndMarker* _Right)
	{
		// Compares only the first 4-byte word of each marker, which is the node address that
		// InitEndMarker stores. Different words mean different positions.
		return (*(int*)self != *(int*)_Right);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool EndMarkerEqual(std.EndMarker* self, std.EndMarker* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	/// <summary>
	/// Stores the node address in the first word and returns self. _Plist is accepted but not
	/// recorded.
	/// </summary>
	internal unsafe static std.LmTarget* InitTreeIterator(std.LmTarget* self, std.NodeBlock32Pointer* _Pnode, std.TreeNodeList* _Plist)
	{
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static void FreeTreeNodeBlock(std.ProxyBase* self, std.NodeBlock32Pointer* _Ptr, uint _Count)
	{
		// Frees tree node blocks with the constant 32, the same value DestroyTree uses for each
		// single node.
		FreeAligned(_Ptr, _Count, 32u);
	}

	internal unsafe static std.TreeNodeList* TreeHeaderAsList(std.NodeBlock32Holder* self)
	{
		// The tree header and the list view share one address.
		return (std.TreeNodeList*)(void*)(byte*)self;
	}

	internal unsafe static std.ProxyBase* TreeHeaderAsAllocator(std.NodeBlock32Holder* self)
	{
		return (std.ProxyBase*)(void*)(byte*)self;
	}

	internal unsafe static std.NodeBlock32Pointer** TreeRootPointer(std.LmSource* self)
	{
		// Reads self's first word as an address and returns it retyped as a node-pointer slot.
		// self therefore holds a pointer to the head node, and the result addresses offset 0 of
		// that head.
		return (std.NodeBlock32Pointer**)(*(int*)self);
	}

	internal unsafe static std.HandleHeader* TreeOwnerAsBase(std.NameAllocatorB* self)
	{
		return (std.HandleHeader*)(void*)(byte*)self;
	}

	internal unsafe static std.HandleHeader* TreeOwnerAsBaseAlt(std.NameAllocatorB* self)
	{
		return (std.HandleHeader*)(void*)(byte*)self;
	}

	/// <summary>
	/// Returns the address unchanged as void*. The AnyNode and NodeBase casts below do the same for
	/// their own types.
	/// </summary>
	internal unsafe static void* AnyNodeAAsVoid(std.AnyNodeA* self)
	{
		return self;
	}

	internal unsafe static void* AnyNodeBAsVoid(std.AnyNodeB* self)
	{
		return self;
	}

	internal unsafe static void* AnyNodeCAsVoid(std.AnyNodeC* self)
	{
		return self;
	}

	internal unsafe static void* ListNodeBaseAsVoid(std.ListNodeBase* self)
	{
		return self;
	}

	internal unsafe static void* AltNodeBaseAsVoid(std.AltNodeBase* self)
	{
		return self;
	}

	internal unsafe static void* MapNodeBaseAsVoid(std.MapNodeBase* self)
	{
		return self;
	}

	internal unsafe static void* SetNodeBaseAsVoid(std.NativeIntValueAccessor* self)
	{
		return self;
	}

	internal unsafe static void* MultiNodeBaseAsVoid(std.MultiNodeBase* self)
	{
		return self;
	}

	/// <summary>
	/// Returns the tag's address unchanged, viewed as a node allocator.
	/// </summary>
	internal unsafe static std.NodeAllocator* AllocTagAsNodeAllocator(std.AllocTag2* self)
	{
		return (std.NodeAllocator*)(void*)(byte*)self;
	}

	internal unsafe static std.ColorBuffer* ColorVectorAsBufferAlt(std.ColorVector* self)
	{
		return (std.ColorBuffer*)(void*)(byte*)self;
	}

	internal unsafe static std.JcAllocatorHolder* ListParamVectorAsBufferAlt(std.IntParamAllocator* self)
	{
		return (std.JcAllocatorHolder*)(void*)(byte*)self;
	}

	internal unsafe static std.BoolParamBuffer* BoolParamVectorAsBufferAlt(std.BoolParamVector* self)
	{
		return (std.BoolParamBuffer*)(void*)(byte*)self;
	}

	internal unsafe static std.BoolHeader* FloatParamVectorAsBufferAlt(std.FloatParamVector* self)
	{
		return (std.BoolHeader*)(void*)(byte*)self;
	}

	internal unsafe static std.FloatHeader* IntParamVectorAsBufferAlt(std.IntParamVector2* self)
	{
		return (std.FloatHeader*)(void*)(byte*)self;
	}

	internal unsafe static std.TokenNodeRef* TreeNodeAltAsNodeRef(std.TreeNodeAlt* self)
	{
		// Returns the alternate tree node's address unchanged under the token node view; the
		// allocator view below also starts at self.
		return (std.TokenNodeRef*)(void*)(byte*)self;
	}

	internal unsafe static std.TokenAllocator* TreeNodeAltAsAllocator(std.TreeNodeAlt* self)
	{
		return (std.TokenAllocator*)(void*)(byte*)self;
	}

	internal unsafe static std.TreeHeaderRef* TreeHeaderAltAsRef(std.TreeHeaderAlt* self)
	{
		// Returns the header's address unchanged under the reference view; the list and allocator
		// views that follow start at the same place.
		return (std.TreeHeaderRef*)(void*)(byte*)self;
	}

	internal unsafe static std.TreeNodeList* TreeHeaderRefAsList(std.TreeHeaderRef* self)
	{
		return (std.TreeNodeList*)(void*)(byte*)self;
	}

	internal unsafe static std.ProxyBase* TreeHeaderRefAsAllocator(std.TreeHeaderRef* self)
	{
		return (std.ProxyBase*)(void*)(byte*)self;
	}

	internal unsafe static std.NodeBlock32Pointer* TreeEndRefPointer(std.TreeEndRef* self)
	{
		// Returns the node address stored in the end reference's first word.
		return (std.NodeBlock32Pointer*)(*(int*)self);
	}

	/// <summary>
	/// Passes the marker to cmm, retyped as a TreeEndRef over the same memory, and returns the
	/// marker for chaining.
	/// </summary>
	internal unsafe static std.EndMarker* ResetEndMarker(std.EndMarker* self)
	{
		cmm((std.TreeEndRef*)self);
		return self;
	}

	/// <summary>
	/// Works like InitTreeIterator: stores the node address and ignores _Plist.
	/// </summary>
	internal unsafe static std.EndMarker* InitEndMarker(std.EndMarker* self, std.NodeBlock32Pointer* _Pnode, std.TreeNodeList* _Plist)
	{
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static uint* TreeHeaderSizeField(std.NodeBlock32Holder* self)
	{
		// Returns the uint at byte 4 of the tree header.
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static std.NodeBlock32Pointer** TreeHeaderAsNodePointer(std.NodeBlock32Holder* self)
	{
		// Treats the header's first word as the slot that holds the head node pointer.
		return (std.NodeBlock32Pointer**)(void*)(byte*)self;
	}

	internal unsafe static std.NodeBlock32Pointer** TreeRootNextPointer(std.LmSource* self)
	{
		// Adds 4 to the head address read from self. If self holds 0x2000, this returns 0x2004 and
		// TreeRootPrevPointer returns 0x2008.
		return (std.NodeBlock32Pointer**)(*(int*)self + 4);
	}

	internal unsafe static std.NodeBlock32Pointer** TreeRootPrevPointer(std.LmSource* self)
	{
		// Word at byte 8 of the head node, following the same scheme as TreeRootNextPointer.
		return (std.NodeBlock32Pointer**)(*(int*)self + 8);
	}

	/// <summary>
	/// Frees a subtree. A nonzero byte at offset 13 marks a stop node, so a stop node passed as the
	/// root frees nothing. For each node the method recurses on the pointer at byte 8, then follows
	/// the pointer at byte 0 in a loop. Because only byte 8 recurses, stack depth grows with byte-8
	/// chains alone. Each node's vector goes through DisposeFactoryVector before its 32-byte block
	/// is freed.
	/// </summary>
	internal unsafe static void DestroyTree(std.LmSource* self, std.NodeBlock32Pointer* _Rootnode)
	{
		std.NodeBlock32Pointer* node = _Rootnode;
		// Tested once for the root here; later nodes are tested at the loop's bottom.
		if (*((sbyte*)_Rootnode + 13) == 0)
		{
			do
			{
				// Releases everything reachable through byte 8 before this node's memory is
				// returned.
				DestroyTree(self, (std.NodeBlock32Pointer*)(*(int*)((byte*)node + 8)));
				// Reads the byte-0 successor before the free below, since the freed block can no
				// longer be read.
				node = (std.NodeBlock32Pointer*)(*(int*)node);
				std.FactoryVectorHolder* holder = (std.FactoryVectorHolder*)((byte*)_Rootnode + 16);
				// The vector sits at byte 20 of the node (holder at 16, plus 4).
				DisposeFactoryVector((std.FactoryVector*)((byte*)holder + 4));
				// Frees the current node, which is still held in _Rootnode while node already
				// points at its successor.
				FreeAligned(_Rootnode, 1u, 32u);
				_Rootnode = node;
			}
			while (*((sbyte*)node + 13) == 0);
		}
	}

	/// <summary>
	/// Stores the node address in the first word and ignores _Plist, like InitEndMarker.
	/// </summary>
	internal unsafe static std.TreeEndRef* InitTreeEndRef(std.TreeEndRef* self, std.NodeBlock32Pointer* _Pnode, std.TreeNodeList* _Plist)
	{
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static std.TreeNodeList* TreeHeaderAsListView(std.NodeBlock32Holder* self)
	{
		return (std.TreeNodeList*)(void*)(byte*)self;
	}

	internal unsafe static std.TreeHeaderRef* TreeHeaderAltAsRefView(std.TreeHeaderAlt* self)
	{
		return (std.TreeHeaderRef*)(void*)(byte*)self;
	}

	internal unsafe static std.TreeNodeList* TreeHeaderRefAsListView(std.TreeHeaderRef* self)
	{
		return (std.TreeNodeList*)(void*)(byte*)self;
	}

	/// <summary>
	/// Overwrites the first 8 bytes of self with the 64-bit value and returns self.
	/// </summary>
	internal unsafe static std.chrono.ChronoTicks* AssignTicksFromLong(std.chrono.ChronoTicks* self, long* _Val)
	{
		*(long*)self = *_Val;
		return self;
	}

	/// <summary>
	/// Returns self unchanged; pszCategoryName is neither read nor stored. Each Attach method for
	/// the other category types that follows behaves the same way.
	/// </summary>
	internal unsafe static CategoryUk* AttachCategoryUk(CategoryUk* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryUm* AttachCategoryUm(CategoryUm* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryUo* AttachCategoryUo(CategoryUo* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryUq* AttachCategoryUq(CategoryUq* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryUs* AttachCategoryUs(CategoryUs* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryUu* AttachCategoryUu(CategoryUu* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryUw* AttachCategoryUw(CategoryUw* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryUy* AttachCategoryUy(CategoryUy* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVa* AttachCategoryVa(CategoryVa* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVc* AttachCategoryVc(CategoryVc* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVe* AttachCategoryVe(CategoryVe* self, char* pszCategoryName)
	{
		return self;
	}

	/// <summary>
	/// Same as AttachCategoryUk: self returned and the name ignored.
	/// </summary>
	internal unsafe static CategoryVg* AttachCategoryVg(CategoryVg* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVi* AttachCategoryVi(CategoryVi* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVk* AttachCategoryVk(CategoryVk* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVm* AttachCategoryVm(CategoryVm* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVo* AttachCategoryVo(CategoryVo* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVq* AttachCategoryVq(CategoryVq* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVs* AttachCategoryVs(CategoryVs* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVu* AttachCategoryVu(CategoryVu* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVw* AttachCategoryVw(CategoryVw* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryVy* AttachCategoryVy(CategoryVy* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static CategoryWa* AttachCategoryWa(CategoryWa* self, char* pszCategoryName)
	{
		return self;
	}

	/// <summary>
	/// Last of the Attach set; like the rest, it has no effect.
	/// </summary>
	internal unsafe static CategoryWc* AttachCategoryWc(CategoryWc* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static void ReleaseCategoryRecord(ATL.CategoryRecord* self)
	{
		// Hands the record to ResetBuffer; nothing else is cleared here.
		ResetBuffer(self);
	}

	/// <summary>
	/// Zeros the first two words so that cwi starts from a null pair, then passes _Px and _Dt on
	/// and returns self.
	/// </summary>
	internal unsafe static std.FilterBuffer* InitFilterBufferDy(std.FilterBuffer* self, global::brarerix.filter.@base.buffer_handle* _Px, global::FilterLibNet.m.__l2.ParamSetDy _Dt)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		cwi(self, _Px, _Dt);
		return self;
	}

	/// <summary>
	/// Same sequence, with cwj and the Dz parameter set.
	/// </summary>
	internal unsafe static std.FilterBuffer* InitFilterBufferDz(std.FilterBuffer* self, global::brarerix.filter.@base.buffer_handle* _Px, global::FilterLibNet.m.__l2.ParamSetDz _Dt)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		cwj(self, _Px, _Dt);
		return self;
	}

	/// <summary>
	/// Same sequence, with cwk and the Ea parameter set.
	/// </summary>
	internal unsafe static std.FilterBuffer* InitFilterBufferEa(std.FilterBuffer* self, global::brarerix.filter.@base.buffer_handle* _Px, global::FilterLibNet.o.__l2.ParamSetEa _Dt)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		cwk(self, _Px, _Dt);
		return self;
	}

	/// <summary>
	/// Same sequence, with cwl and the Eb parameter set.
	/// </summary>
	internal unsafe static std.FilterBuffer* InitFilterBufferEb(std.FilterBuffer* self, global::brarerix.filter.@base.buffer_handle* _Px, global::FilterLibNet.o.__l2.ParamSetEb _Dt)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		cwl(self, _Px, _Dt);
		return self;
	}

	internal unsafe static std.IntParamProxyPtr* IntSlotIdentity(std.IntParamProxyPtr* _Arg)
	{
		// Returns the argument unchanged. The other Identity methods in this file do the same for
		// their own types.
		return _Arg;
	}

	internal unsafe static int* IntPointerIdentity(int* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.FloatParamProxyPtr* FloatSlotIdentity(std.FloatParamProxyPtr* _Arg)
	{
		return _Arg;
	}

	internal unsafe static float* FloatPointerIdentity(float* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.BoolParamProxyPtr* BoolSlotIdentity(std.BoolParamProxyPtr* _Arg)
	{
		return _Arg;
	}

	internal unsafe static bool* BoolPointerIdentity(bool* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.IntSlot* ListParamSlotIdentity(std.IntSlot* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.GtPtr* RecordSlotIdentity(std.GtPtr* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.FloatAllocator* FloatAllocatorIdentity(std.FloatAllocator* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Zeros three words (bytes 0 to 11) and ignores the allocator. The word at byte 8 is the one
	/// that FloatVectorDataField exposes.
	/// </summary>
	internal unsafe static std.FloatBufferPair* InitFloatVector(std.FloatBufferPair* self, std.FloatAllocator* _Al)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.FloatBuffer* IteratorSlotIdentity(std.FloatBuffer* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.IntSlot* ListParamSlotIdentityAlt(std.IntSlot* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.IntSlot* ListParamSlotPointerIdentity(std.IntSlot* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Moves ownership of a list proxy. The old pointer is read, the source is set to zero, then
	/// the pointer is written to _Ptr. Whatever _Ptr held before is overwritten without being
	/// released, so the target must already be empty. The zeroed source makes a later
	/// DestroyListParamSlot on it a no-op.
	/// </summary>
	internal unsafe static void MoveListParamSlot(std.IntParamVector* allocator, std.IntSlot* _Ptr, std.IntSlot* source)
	{
		FilterLibNet.list_param_proxy* oldptr = (FilterLibNet.list_param_proxy*)(*(int*)source);
		*(int*)source = 0;
		*(int*)_Ptr = (int)oldptr;
	}

	/// <summary>
	/// Calls bzl with the slot and its pointer only when the slot is nonzero, so empty or
	/// moved-from slots are skipped.
	/// </summary>
	internal unsafe static void DestroyListParamSlot(std.IntParamVector* allocator, std.IntSlot* _Ptr)
	{
		int oldptr = *(int*)_Ptr;
		if (oldptr != 0)
		{
			bzl((std.ListParamDeleter*)_Ptr, oldptr);
		}
	}

	internal unsafe static std.ListParamHolder* InitListParamHolder(std.ListParamHolder* self, FilterLibNet.list_param_proxy* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal unsafe static std.BoolParamProxyPtr* BoolSlotIdentityAlt(std.BoolParamProxyPtr* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.BoolParamProxyPtr* BoolSlotPointerIdentity(std.BoolParamProxyPtr* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Bool version of MoveListParamSlot: the source is zeroed and the pointer written to _Ptr
	/// without releasing _Ptr's old value.
	/// </summary>
	internal unsafe static void MoveBoolParamSlot(std.BoolAllocator* allocator, std.BoolParamProxyPtr* _Ptr, std.BoolParamProxyPtr* source)
	{
		FilterLibNet.bool_param_proxy* oldptr = (FilterLibNet.bool_param_proxy*)(*(int*)source);
		*(int*)source = 0;
		*(int*)_Ptr = (int)oldptr;
	}

	/// <summary>
	/// Releases through cab only when the slot is nonzero.
	/// </summary>
	internal unsafe static void DestroyBoolParamSlot(std.BoolAllocator* allocator, std.BoolParamProxyPtr* _Ptr)
	{
		int oldptr = *(int*)_Ptr;
		if (oldptr != 0)
		{
			cab((std.BoolParamDeleter*)_Ptr, oldptr);
		}
	}

	internal unsafe static std.BoolParamHolder* InitBoolParamHolder(std.BoolParamHolder* self, FilterLibNet.bool_param_proxy* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal unsafe static std.FloatParamProxyPtr* FloatSlotIdentityAlt(std.FloatParamProxyPtr* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.FloatParamProxyPtr* FloatSlotPointerIdentity(std.FloatParamProxyPtr* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Float version of the move, following the same zero-source rule.
	/// </summary>
	internal unsafe static void MoveFloatParamSlot(std.FloatAllocatorRef* allocator, std.FloatParamProxyPtr* _Ptr, std.FloatParamProxyPtr* source)
	{
		FilterLibNet.float_param_proxy* oldptr = (FilterLibNet.float_param_proxy*)(*(int*)source);
		*(int*)source = 0;
		*(int*)_Ptr = (int)oldptr;
	}

	/// <summary>
	/// Releases through car only when the slot is nonzero.
	/// </summary>
	internal unsafe static void DestroyFloatParamSlot(std.FloatAllocatorRef* allocator, std.FloatParamProxyPtr* _Ptr)
	{
		int oldptr = *(int*)_Ptr;
		if (oldptr != 0)
		{
			car((std.FloatParamDeleter*)_Ptr, oldptr);
		}
	}

	internal unsafe static std.FloatParamHolder* InitFloatParamHolder(std.FloatParamHolder* self, FilterLibNet.float_param_proxy* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal unsafe static std.IntParamProxyPtr* IntSlotIdentityAlt(std.IntParamProxyPtr* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.IntParamProxyPtr* IntSlotPointerIdentity(std.IntParamProxyPtr* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Int version of the move, following the same zero-source rule.
	/// </summary>
	internal unsafe static void MoveIntParamSlot(std.IntAllocator* allocator, std.IntParamProxyPtr* _Ptr, std.IntParamProxyPtr* source)
	{
		FilterLibNet.int_param_proxy* oldptr = (FilterLibNet.int_param_proxy*)(*(int*)source);
		*(int*)source = 0;
		*(int*)_Ptr = (int)oldptr;
	}

	/// <summary>
	/// Releases through cbh only when the slot is nonzero.
	/// </summary>
	internal unsafe static void DestroyIntParamSlot(std.IntAllocator* allocator, std.IntParamProxyPtr* _Ptr)
	{
		int oldptr = *(int*)_Ptr;
		if (oldptr != 0)
		{
			cbh((std.IntParamDeleter*)_Ptr, oldptr);
		}
	}

	internal unsafe static std.IntParamHolder* InitIntParamHolder(std.IntParamHolder* self, FilterLibNet.int_param_proxy* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal unsafe static std.HandleSlot* KmNodeIdentity(std.HandleSlot* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.HandleSlot* KmNodePointerIdentity(std.HandleSlot* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Reads the slot's second word (byte 4) as an unsigned value and calls bku only when it is
	/// nonzero. The first word is not examined.
	/// </summary>
	internal unsafe static void DestroyKmNode(std.HandleAllocator* allocator, std.HandleSlot* _Ptr)
	{
		uint oldcapacity = (uint)(*(int*)((byte*)_Ptr + 4));
		if (oldcapacity != 0)
		{
			bku(oldcapacity);
		}
	}

	/// <summary>
	/// Zeros three words and ignores _Al, matching the other vector-header initializers.
	/// </summary>
	internal unsafe static std.HandleSlotHeader* InitKmVectorHeader(std.HandleSlotHeader* self, std.HandleAllocator* _Al)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.HandleSlot* CopyKmRange(std.HandleVector* self, std.HandleSlot* _First, std.HandleSlot* _Last, std.HandleSlot* _Dest)
	{
		// Forwards the range and destination to cxt, with self retyped as the allocator, and
		// returns cxt's result.
		return cxt(_First, _Last, _Dest, (std.HandleAllocator*)self);
	}

	internal unsafe static image_type* ImageTypeIdentity(image_type* _Arg)
	{
		return _Arg;
	}

	internal unsafe static image_type* ImageTypePointerIdentity(image_type* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Copies one 4-byte word from source to _Ptr. Unlike the param-slot moves, the source is left
	/// unchanged.
	/// </summary>
	internal unsafe static void AssignImageType(std.ImageAllocator* allocator, image_type* _Ptr, image_type* source)
	{
		*(int*)_Ptr = *(int*)source;
	}

	/// <summary>
	/// Does nothing; the slot is left as it is.
	/// </summary>
	internal unsafe static void DestroyImageTypeSlot(std.ImageAllocator* allocator, image_type* _Ptr)
	{
	}

	internal unsafe static std.ImageAllocator* ColorAllocatorIdentity(std.ImageAllocator* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.ColorAllocHandle* InitColorAllocHandle(std.ColorAllocHandle* self, std.ImageAllocator* _Al)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.ImageRange* RecordRefIdentity(std.ImageRange* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.GtPtr* RecordSlotIdentityAlt(std.GtPtr* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Builds a record at the end pointer (byte 4) through dou, then advances that pointer by 24
	/// bytes. Nothing here compares against a capacity, so the caller must already have room for
	/// one more 24-byte record.
	/// </summary>
	internal unsafe static void AppendRecordSlot(std.GtRange* self, std.GtPtr* _Val)
	{
		dou((std.GtPtr*)(*(int*)((byte*)self + 4)), _Val);
		*(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 24;
	}

	internal unsafe static std.GtPtr* RecordSlotPointerIdentity(std.GtPtr* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void MoveRecordSlot(std.NameStringAllocator* allocator, std.GtPtr* _Ptr, std.GtPtr* source)
	{
		// Hands construction of _Ptr from source to dou; the allocator is not used.
		dou(_Ptr, source);
	}

	internal unsafe static std.NameStorage* InitRecordAllocHandle(std.NameStorage* self, std.NameStringAllocator* _Al)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.GtPtr* CopyRecordRange(std.GtRange* self, std.GtPtr* _First, std.GtPtr* _Last, std.GtPtr* _Dest)
	{
		// Forwards to cxy, with self retyped as the allocator, and returns its result.
		return cxy(_First, _Last, _Dest, (std.NameStringAllocator*)self);
	}

	/// <summary>
	/// Returns a pointer to the smaller of the two values, and _Left when they are equal. For
	/// values 5 and 3 it returns _Right, and for 4 and 4 it returns _Left.
	/// </summary>
	internal unsafe static uint* LargerUintPointer(uint* _Left, uint* _Right)
	{
		uint* _Result;
		if (*_Right >= *_Left)
		{
			_Result = _Left;
		}
		else
		{
			_Result = _Right;
		}
		return _Result;
	}

	internal unsafe static sbyte* SbytePointerIdentity(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static std.ByteBuffer* ByteBufferIdentity(std.ByteBuffer* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.FloatBufferHolder* InitRefVectorZero(std.FloatBufferHolder* self, std._Zero_then_variadic_args_t tag)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.ColorVector* InitColorVectorZero(std.ColorVector* self, std._Zero_then_variadic_args_t tag)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.IntParamAllocator* InitListParamVectorZero(std.IntParamAllocator* self, std._Zero_then_variadic_args_t tag)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.BoolParamVector* InitBoolParamVectorZero(std.BoolParamVector* self, std._Zero_then_variadic_args_t tag)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.FloatParamVector* InitFloatParamVectorZero(std.FloatParamVector* self, std._Zero_then_variadic_args_t tag)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.IntParamVector2* InitIntParamVectorZero(std.IntParamVector2* self, std._Zero_then_variadic_args_t tag)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.NameAllocatorB* InitTreeOwnerZero(std.NameAllocatorB* self, std._Zero_then_variadic_args_t tag)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static sbyte** SbytePointerPointerIdentity(sbyte** _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Does nothing; the byte pointer in the slot is not released.
	/// </summary>
	internal unsafe static void DestroyByteBufferSlot(std.ByteBuffer* allocator, sbyte** _Ptr)
	{
	}

	internal unsafe static void MoveByteBufferSlot(std.ByteBuffer* allocator, sbyte** _Ptr, sbyte** source)
	{
		*(int*)_Ptr = *(int*)source;
	}

	internal unsafe static std.NodeCoreView* NodeCoreViewIdentity(std.NodeCoreView* _Val)
	{
		return _Val;
	}

	internal unsafe static std.NodeBlock** NodeBlockPointerIdentity(std.NodeBlock** _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Does nothing; node block pointers in these slots are not released here.
	/// </summary>
	internal unsafe static void DestroyNodeAllocatorSlot(std.NodeAllocator* allocator, std.NodeBlock** _Ptr)
	{
	}

	/// <summary>
	/// Does nothing for float ranges; no element is touched.
	/// </summary>
	internal unsafe static void DestroyFloatRange(float* _First, float* _Last, std.FloatAllocator* _Al)
	{
	}

	/// <summary>
	/// Walks 4-byte slots from _First up to _Last and releases each nonzero one through bzl. An
	/// equal pair means an empty range. _Last must be reachable from _First in 4-byte steps, or the
	/// loop never meets it.
	/// </summary>
	internal unsafe static void DestroyListParamRange(std.IntSlot* _First, std.IntSlot* _Last, std.IntParamVector* _Al)
	{
		std.IntSlot* ptr = _First;
		if (_First != _Last)
		{
			do
			{
				int oldptr = *(int*)ptr;
				if (oldptr != 0)
				{
					// A zero slot is skipped, so a range that holds moved-from slots is safe to
					// walk.
					bzl((std.ListParamDeleter*)ptr, oldptr);
				}
				ptr = (std.IntSlot*)((byte*)ptr + 4);
			}
			while (ptr != _Last);
		}
	}

	/// <summary>
	/// Bool version of the range release, calling cab on each nonzero 4-byte slot.
	/// </summary>
	internal unsafe static void DestroyBoolParamRange(std.BoolParamProxyPtr* _First, std.BoolParamProxyPtr* _Last, std.BoolAllocator* _Al)
	{
		std.BoolParamProxyPtr* ptr = _First;
		if (_First != _Last)
		{
			do
			{
				int oldptr = *(int*)ptr;
				if (oldptr != 0)
				{
					cab((std.BoolParamDeleter*)ptr, oldptr);
				}
				ptr = (std.BoolParamProxyPtr*)((byte*)ptr + 4);
			}
			while (ptr != _Last);
		}
	}

	/// <summary>
	/// Float version of the range release, calling car on each nonzero 4-byte slot.
	/// </summary>
	internal unsafe static void DestroyFloatParamRange(std.FloatParamProxyPtr* _First, std.FloatParamProxyPtr* _Last, std.FloatAllocatorRef* _Al)
	{
		std.FloatParamProxyPtr* ptr = _First;
		if (_First != _Last)
		{
			do
			{
				int oldptr = *(int*)ptr;
				if (oldptr != 0)
				{
					car((std.FloatParamDeleter*)ptr, oldptr);
				}
				ptr = (std.FloatParamProxyPtr*)((byte*)ptr + 4);
			}
			while (ptr != _Last);
		}
	}

	/// <summary>
	/// Int version of the range release, calling cbh on each nonzero 4-byte slot.
	/// </summary>
	internal unsafe static void DestroyIntParamRange(std.IntParamProxyPtr* _First, std.IntParamProxyPtr* _Last, std.IntAllocator* _Al)
	{
		std.IntParamProxyPtr* ptr = _First;
		if (_First != _Last)
		{
			do
			{
				int oldptr = *(int*)ptr;
				if (oldptr != 0)
				{
					cbh((std.IntParamDeleter*)ptr, oldptr);
				}
				ptr = (std.IntParamProxyPtr*)((byte*)ptr + 4);
			}
			while (ptr != _Last);
		}
	}

	/// <summary>
	/// Slots are 8 bytes, and only the word at byte 4 of each is read. The cursor starts at
	/// _First+4, and the loop ends when cursor-4 equals _Last. For two slots at 100 with _Last 116,
	/// it reads 104 and 112, then stops when the cursor is 120. Each nonzero word goes to bku.
	/// </summary>
	internal unsafe static void DestroyKmRange(std.HandleSlot* _First, std.HandleSlot* _Last, std.HandleAllocator* _Al)
	{
		if (_First != _Last)
		{
			std.HandleSlot* ptr = (std.HandleSlot*)((byte*)_First + 4);
			do
			{
				uint oldcapacity = (uint)(*(int*)ptr);
				if (oldcapacity != 0)
				{
					bku(oldcapacity);
				}
				ptr = (std.HandleSlot*)((byte*)ptr + 8);
			}
			while ((byte*)ptr - 4 != (byte*)_Last);
		}
	}

	/// <summary>
	/// Does nothing; image type entries are not released.
	/// </summary>
	internal unsafe static void DestroyImageTypeRange(image_type* _First, image_type* _Last, std.ImageAllocator* _Al)
	{
	}

	/// <summary>
	/// Copies the whole range as raw bytes with memmove, which allows overlapping ranges. It
	/// returns the end of the written data: with _First 200 and _Last 212, 12 bytes are copied and
	/// _Dest+12 is returned.
	/// </summary>
	internal unsafe static image_type* CopyImageTypeRange(image_type* _First, image_type* _Last, image_type* _Dest, std.ImageAllocator* _Al)
	{
		uint _Bytes = (uint)((byte*)_Last - (byte*)_First);
		memmove(_Dest, _First, _Bytes);
		return (image_type*)(_Bytes + (byte*)_Dest);
	}

	internal unsafe static std.NodeBlock12Pointer** TokenBlockPointerIdentity(std.NodeBlock12Pointer** _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Does nothing; the token block pointer in the slot is left in place.
	/// </summary>
	internal unsafe static void DestroyTokenAllocatorSlot(std.TokenAllocator* allocator, std.NodeBlock12Pointer** _Ptr)
	{
	}

	internal unsafe static std.NodeBlock32Pointer** TreeNodePointerIdentity(std.NodeBlock32Pointer** _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Does nothing; the tree node pointer in the slot is left in place.
	/// </summary>
	internal unsafe static void DestroyTreeNodeAllocatorSlot(std.ProxyBase* allocator, std.NodeBlock32Pointer** _Ptr)
	{
	}

	internal unsafe static std.TreeNodeList* TreeNodeListIdentity(std.TreeNodeList* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Swaps the two pointer words through a temporary; no reference counts change.
	/// </summary>
	internal unsafe static void SwapRefCountBase(std._Ref_count_base** _Left, std._Ref_count_base** _Right)
	{
		std._Ref_count_base* _Tmp = (std._Ref_count_base*)(*(int*)_Left);
		*(int*)_Left = *(int*)_Right;
		*(int*)_Right = (int)_Tmp;
	}

	internal unsafe static brarerix.filter.filter_parameter_interface** FilterParameterPointerIdentity(brarerix.filter.filter_parameter_interface** _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Does nothing; the interface pointer is not released here.
	/// </summary>
	internal unsafe static void DestroyFilterParameterSlot(std.NodeAllocator* allocator, brarerix.filter.filter_parameter_interface** _Ptr)
	{
	}

	internal unsafe static std.FactoryHolderRef* PendingWorkIdentity(std.FactoryHolderRef* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Calls cuc on the slot, the same call FreeTokenSequenceNode makes on a node's payload at byte
	/// 8.
	/// </summary>
	internal unsafe static void DestroyPendingWork(std.TokenAllocator* allocator, std.FactoryHolderRef* _Ptr)
	{
		cuc(_Ptr);
	}

	/// <summary>
	/// Swaps two single bytes through a temporary.
	/// </summary>
	internal unsafe static void SwapSbyte(sbyte* _Left, sbyte* _Right)
	{
		sbyte _Tmp = *_Left;
		*_Left = *_Right;
		*_Right = _Tmp;
	}

	/// <summary>
	/// Returns the holder pointer unchanged.
	/// </summary>
	internal unsafe static std.FactoryVectorHolder* PendingWorkRefIdentity(std.FactoryVectorHolder* _Val)
	{
		return _Val;
	}
}
