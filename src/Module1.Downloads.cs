/*
 * Bridges native callers to managed code: static helpers read and write BSTR holders, handle
 * holders, string arrays and standard-library-style containers and iterators through raw pointers
 * at fixed byte offsets, and other methods download family icons and templates from a content
 * service to disk. The BSTR wrapper helpers share a 12-byte reference-counted record, which
 * InitBstrWrapper creates through InitBstrData and which ReleaseBstrWrapper releases through
 * ReleaseBstrData. The iterator helpers share one layout: the container pointer at offset 0 and
 * the position pointer at offset 4. The comparison helpers report iterators from different or null
 * containers through _invalid_parameter_noinfo. The download methods take native strings, obtain
 * an anonymous security context and parse the family GUID. They log service and GUID errors to
 * debug output and turn them into false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// HRESULT raised through ThrowHResult or _com_issue_error when a BSTR or its shared record
    /// can't be allocated.
    /// </summary>
    private const int OutOfMemoryHResult = unchecked((int)0x8007000E);

    /// <summary>
    /// Casts the ATL wrapper straight to the platform critical-section struct, so the wrapper's
    /// storage must begin with that struct; the result is always 0.
    /// </summary>
    internal unsafe static int DeleteCriticalSectionHandle(ATL.CComCriticalSection* self)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
        return 0;
    }

    /// <summary>
    /// Copies pSrc into a new BSTR and stores it in the first pointer-sized slot of self without
    /// freeing whatever pointer was there, so it suits fresh storage such as the local in
    /// BstrNotEquals. A null source stores null and allocates nothing; a failed allocation stores
    /// null and then raises the out-of-memory HRESULT.
    /// </summary>
    internal unsafe static ATL.CComBSTR* AssignBstrFromString(ATL.CComBSTR* self, char* pSrc)
    {
        if (pSrc == null)
            *(char**)self = null;
        else
        {
            char* bstrPtr = SysAllocString(pSrc);
            *(char**)self = bstrPtr;
            if (bstrPtr == null)
                ThrowHResult(OutOfMemoryHResult);
        }
        return self;
    }

    /// <summary>
    /// Unlike AssignBstrFromString, this frees the old BSTR first. Passing the holder's own current
    /// pointer does nothing, because freeing before copying would release the very string being
    /// copied. After the free, a null source leaves null, and a failed allocation leaves null
    /// before raising the error, so the holder never keeps a freed pointer.
    /// </summary>
    internal unsafe static ATL.CComBSTR* ReplaceBstrFromString(ATL.CComBSTR* self, char* pSrc)
    {
        {
            char* bstrTemp;

            bstrTemp = *(char**)self;
            if (pSrc != bstrTemp)
            {       // don't set equal
                SysFreeString(bstrTemp);
                if (pSrc != null)
                {
                    char* bstrPtr = SysAllocString(pSrc);
                    *(char**)self = bstrPtr;
                    if (bstrPtr == null)
                        ThrowHResult(OutOfMemoryHResult);
                }
                else
                    *(char**)self = null;
            }
        }
        return self;
    }

    /// <summary>
    /// Compares through a temporary BSTR copy of pszSrc, because BstrEquals works on two holders,
    /// and frees that copy before negating the result. If the copy can't be allocated, the error is
    /// raised before any comparison and nothing is left to free.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    
    internal unsafe static bool BstrNotEquals(ATL.CComBSTR* self, char* pszSrc)
    {
        ATL.CComBSTR bstrSrc;
        AssignBstrFromString(&bstrSrc, pszSrc);
        bool equal = BstrEquals(self, &bstrSrc);
        FreeBstr(*(char**)&bstrSrc);
        return !equal;
    }

    /// <summary>
    /// Only the equal result from VarBstrCmp counts; any other result, including less-than and
    /// greater-than, gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    
    internal unsafe static bool BstrEquals(ATL.CComBSTR* self, ATL.CComBSTR* bstrSrc)
    {
        // 1024 = LOCALE_USER_DEFAULT, 1 = VARCMP_EQ
        return (VarBstrCmp(*(char**)self, *(char**)bstrSrc, 1024u, 0u) == 1);
    }

    /// <summary>
    /// The element count is the 32-bit field at byte offset 8 of the array object;
    /// GetStringArrayCountAlt reads the same field.
    /// </summary>
    internal unsafe static int GetStringArrayCount(CStringArray* self)
    {
        return *(int*)((byte*)self + 8);
    }

    internal unsafe static int GetStringArrayCountAlt(CStringArray* self)
    {
        return *(int*)((byte*)self + 8);
    }

    /// <summary>
    /// Element slots are 4 bytes apart, starting at the buffer whose address sits at offset 4, so
    /// index 3 lands 12 bytes past the buffer start. An index below 0, or one not below the count,
    /// goes to AfxThrowInvalidArgException, and the null after it is returned only if that call
    /// comes back.
    /// </summary>
    internal unsafe static ATL.AtlValueBlock* GetStringArrayElementAt(CStringArray* self, int nIndex)
    {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)self + 8))
        {
            return (ATL.AtlValueBlock*)(*(byte**)((byte*)self + 4) + nIndex * 4);
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Same bounds check and address arithmetic as GetStringArrayElementAt.
    /// </summary>
    internal unsafe static ATL.AtlValueBlock* GetStringArrayElementRef(CStringArray* self, int nIndex)
    {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)self + 8))
        {
            return (ATL.AtlValueBlock*)(*(byte**)((byte*)self + 4) + nIndex * 4);
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Passes the current count to cvt as the index, together with the new element, and returns
    /// that same count; for an array holding 5 elements both are 5.
    /// </summary>
    internal unsafe static int AddStringArrayElement(CStringArray* self, ATL.AtlValueBlock* newElement)
    {
        int count = *(int*)((byte*)self + 8);
        cvt(self, count, newElement);
        return count;
    }

    /// <summary>
    /// Same bounds check and address arithmetic as GetStringArrayElementAt.
    /// </summary>
    internal unsafe static ATL.AtlValueBlock* GetStringArrayElementPtr(CStringArray* self, int nIndex)
    {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)self + 8))
        {
            return (ATL.AtlValueBlock*)(*(byte**)((byte*)self + 4) + nIndex * 4);
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Same bounds check and address arithmetic as GetStringArrayElementAt.
    /// </summary>
    internal unsafe static ATL.AtlValueBlock* GetStringArrayElementSafe(CStringArray* self, int nIndex)
    {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)self + 8))
        {
            return (ATL.AtlValueBlock*)(*(byte**)((byte*)self + 4) + nIndex * 4);
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Allocates the 12-byte shared record (BSTR pointer at 0, a narrow-string copy pointer at 4,
    /// reference count at 8) and fills it with InitBstrData. If InitBstrData throws, constructed
    /// stays false and the finally block frees the raw block so it isn't leaked; on success the
    /// block is kept.
    /// </summary>
    internal unsafe static _bstr_t* InitBstrWrapper(_bstr_t* self, char* source)
    {
        _bstr_t.Data_t* data = (_bstr_t.Data_t*)@new(12u);
        bool constructed = false;
        _bstr_t.Data_t* result;
        try
        {
            if (data != null)
                result = InitBstrData(data, source);
            else
                result = null;
            constructed = true;
        }
        finally
        {
            if (!constructed)
                delete((void*)data);
        }
        *(_bstr_t.Data_t**)self = result;
        // The wrapper is written before the check, so when @new returned null the wrapper holds
        // null at the moment the error is raised.
        if (result == null)
            _com_issue_error(OutOfMemoryHResult);
        return self;
    }

    /// <summary>
    /// Drops this wrapper's reference and nulls its pointer, so a second call does nothing. The
    /// record itself is freed only when ReleaseBstrData brings the count to zero, so other holders
    /// sharing it keep a live BSTR.
    /// </summary>
    internal unsafe static void ReleaseBstrWrapper(_bstr_t* self)
    {
        _bstr_t.Data_t* data = *(_bstr_t.Data_t**)self;
        if (data != null)
        {
            ReleaseBstrData(data);
            *(_bstr_t.Data_t**)self = null;
        }
    }

    /// <summary>
    /// Same steps as ReleaseBstrWrapper.
    /// </summary>
    internal unsafe static void ReleaseBstrWrapperAlt(_bstr_t* self)
    {
        _bstr_t.Data_t* data = *(_bstr_t.Data_t**)self;
        if (data != null)
        {
            ReleaseBstrData(data);
            *(_bstr_t.Data_t**)self = null;
        }
    }

    /// <summary>
    /// Sets the count to 1 for the creating wrapper and clears the narrow copy before allocating,
    /// so FreeBstrData later finds null there. A null source gives a null BSTR without error; only
    /// a null result for a non-null source raises the error, after the fields are already set.
    /// </summary>
    internal unsafe static _bstr_t.Data_t* InitBstrData(_bstr_t.Data_t* self, char* source)
    {
        *(void**)((byte*)self + 4) = null;
        *(int*)((byte*)self + 8) = 1;
        char* bstr = SysAllocString(source);
        *(char**)self = bstr;
        if (bstr == null && source != null)
            _com_issue_error(OutOfMemoryHResult);
        return self;
    }

    /// <summary>
    /// The decrement is atomic, so holders on different threads can release the same record. Only
    /// the call that takes the count from 1 to 0 frees the strings and the block. A record shared
    /// by two wrappers returns 1 on the first release and 0 on the second.
    /// </summary>
    internal unsafe static uint ReleaseBstrData(_bstr_t.Data_t* self)
    {
        uint refCount = (uint)InterlockedDecrement((int*)((byte*)self + 8));
        if (refCount == 0u && self != null)
        {
            FreeBstrData(self);
            delete((void*)self);
        }
        return refCount;
    }

    /// <summary>
    /// The BSTR pointer is the record's first field, so the record's address is also that field's
    /// address.
    /// </summary>
    internal unsafe static char** GetBstrDataChars(_bstr_t.Data_t* self)
    {
        return (char**)self;
    }

    internal unsafe static void* AllocateBstrBlock(uint size)
    {
        return @new(size);
    }

    /// <summary>
    /// Frees the BSTR with SysFreeString and passes the narrow copy at offset 4 to cto, each only
    /// when non-null; neither field is cleared and the record itself isn't freed.
    /// </summary>
    internal unsafe static void FreeBstrData(_bstr_t.Data_t* self)
    {
        char* bstr = *(char**)self;
        if (bstr != null)
            SysFreeString(bstr);
        sbyte* ansiCopy = *(sbyte**)((byte*)self + 4);
        if (ansiCopy != null)
            cto(ansiCopy);
    }

    /// <summary>
    /// Same steps as FreeBstrData.
    /// </summary>
    internal unsafe static void FreeBstrDataAlt(_bstr_t.Data_t* self)
    {
        char* bstr = *(char**)self;
        if (bstr != null)
            SysFreeString(bstr);
        sbyte* ansiCopy = *(sbyte**)((byte*)self + 4);
        if (ansiCopy != null)
            cto(ansiCopy);
    }

    /// <summary>
    /// Always releases the strings; bit 0 of flags decides whether the block is freed too, so flags
    /// 1 frees it and 0 leaves the memory to the caller. Self is returned either way, and after a
    /// free it must not be dereferenced.
    /// </summary>
    internal unsafe static void* DeleteBstrData(_bstr_t.Data_t* self, uint flags)
    {
        FreeBstrData(self);
        if ((flags & 1u) != 0u)
            delete((void*)self);
        return (void*)self;
    }

    /// <summary>
    /// Skips null, so it can be used on holders that never received a string.
    /// </summary>
    internal unsafe static void FreeBstr(char* bstr)
    {
        if (bstr != null)
            SysFreeString(bstr);
    }

    /// <summary>
    /// The handle is read first and the source cleared before the target is written, so moving a
    /// holder onto itself keeps the handle. Any handle the target held before is overwritten, not
    /// closed.
    /// </summary>
    internal unsafe static ATL.CHandle* MoveHandle(ATL.CHandle* target, ATL.CHandle* source)
    {
        void* handle = *(void**)source;
        *(void**)source = null;
        *(void**)target = handle;
        return target;
    }

    /// <summary>
    /// Overwrites the stored handle without closing the previous one.
    /// </summary>
    internal unsafe static void SetHandle(ATL.CHandle* self, void* handle)
    {
        *(void**)self = handle;
    }

    /// <summary>
    /// The caller becomes owner of the returned handle; the holder is left null.
    /// </summary>
    internal unsafe static void* DetachHandle(ATL.CHandle* self)
    {
        void* handle = *(void**)self;
        *(void**)self = null;
        return handle;
    }

    internal unsafe static ATL.CAtlReleaseManagedClassFactories* GetReleaseFactories(ATL.CAtlReleaseManagedClassFactories* self)
    {
        return self;
    }

    /// <summary>
    /// Passes btx's address to _atexit_m so btx is called at exit.
    /// </summary>
    internal unsafe static void RegisterExitHandler()
    {
        _atexit_m((delegate*<void>)&btx);
    }

    /// <summary>
    /// Same read, clear and write order as MoveHandle, so a self-move keeps the key; any key the
    /// target held is overwritten, not closed.
    /// </summary>
    internal unsafe static ATL.CRegKey* MoveRegKey(ATL.CRegKey* self, ATL.CRegKey* key)
    {
        HKEY__* handle = *(HKEY__**)key;
        *(HKEY__**)key = null;
        *(HKEY__**)self = handle;
        return self;
    }

    /// <summary>
    /// The caller takes over the returned key; the holder is left null.
    /// </summary>
    internal unsafe static HKEY__* DetachRegKey(ATL.CRegKey* self)
    {
        HKEY__* handle = *(HKEY__**)self;
        *(HKEY__**)self = null;
        return handle;
    }

    /// <summary>
    /// Overwrites the stored key without closing the previous one.
    /// </summary>
    internal unsafe static void SetRegKeyHandle(ATL.CRegKey* self, HKEY__* hKey)
    {
        *(HKEY__**)self = hKey;
    }

    internal unsafe static C4.Marshal.ServerProxyProvider* GetServerProxyProvider(C4.Marshal.ServerProxyProvider* self)
    {
        return self;
    }

    /// <summary>
    /// Has an empty body, so it changes nothing.
    /// </summary>
    internal unsafe static void ReleaseServerProxyProvider(C4.Marshal.ServerProxyProvider* self)
    {
    }

    /// <summary>
    /// Fetches the family's Icon aspect with an empty index, using an anonymous security context
    /// that is obtained before the library id is checked. An empty library id returns false without
    /// a request. A malformed GUID string throws inside the try and, like any service exception, is
    /// logged and returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool TryDownloadFamilyIcon(char* libraryId, char* familyGuidStr, char* path)
    {
        CCServerProxies.Security.SecurityContext securityContext = new Connectivity.Library.Common.ContentCenter.Objects.SignInUtil().GetAnonymousSecurityContext();
        string library = new string(libraryId);
        if (string.IsNullOrEmpty(library))
            return false;
        byte[] iconData = null;
        try
        {
            Guid familyGuid = new Guid(new string(familyGuidStr));
            CCServerProxies.Content.ContentServiceMethods.GetFamilyAspect(securityContext, library, familyGuid, "Icon", string.Empty, ref iconData);
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.ToString());
            return false;
        }
        // The icon bytes, which may still be null if the server returned none, are handed on to
        // WriteIconFile together with the destination path.
        return WriteIconFile(iconData, path);
    }

    /// <summary>
    /// Asks the service for the family's Template indexes, then fetches each template and writes it
    /// under path, named by the aspect's Index. A listing failure or a null list returns false.
    /// Once listing succeeds the result is true, even for an empty list or when single templates
    /// fail, because per-template errors are logged and skipped. Exceptions from creating the
    /// folder or writing a file aren't caught here.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool DownloadFamilyTemplates(char* libraryId, char* familyGuidStr, char* path)
    {
        CCServerProxies.Security.SecurityContext securityContext = new Connectivity.Library.Common.ContentCenter.Objects.SignInUtil().GetAnonymousSecurityContext();
        string library = new string(libraryId);
        if (string.IsNullOrEmpty(library))
            return false;
        string[] templateIndexes = null;
        try
        {
            Guid familyGuid = new Guid(new string(familyGuidStr));
            templateIndexes = CCServerProxies.Content.ContentServiceMethods.GetObjectDataIndexes(securityContext, library, familyGuid, LibrarySchemaNamespace, FamilyTypeName, LibrarySchemaNamespace, "Template");
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.ToString());
            return false;
        }
        if (templateIndexes == null)
            return false;
        string folder = new string(path);
        // The folder is created only after the listing succeeds, so a failed listing leaves the
        // disk untouched.
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);
        // Each index gets its own request; the GUID string is parsed again inside this try, so a
        // failure there skips only that index.
        for (int i = 0; i < templateIndexes.Length; i++)
        {
            byte[] templateData = null;
            CCServerProxies.Content.FamilyAspect aspect = null;
            try
            {
                Guid familyGuid = new Guid(new string(familyGuidStr));
                aspect = CCServerProxies.Content.ContentServiceMethods.GetFamilyAspect(securityContext, library, familyGuid, "Template", templateIndexes[i], ref templateData);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                continue;
            }
            // A template is written only when both the bytes and the aspect came back; otherwise
            // it is skipped without a log entry.
            if (templateData != null && aspect != null)
            {
                string filePath = Path.Combine(folder, aspect.Index);
                // Index comes from the service, so the combined path is checked to stay inside the
                // folder; a rooted name or one climbing out through '..' segments is skipped.
                if (!IsPathInsideFolder(folder, filePath))
                    continue;
                // FileMode.Create fails on a read-only file, so the attributes are reset first to
                // let an existing template be overwritten.
                if (File.Exists(filePath))
                    File.SetAttributes(filePath, FileAttributes.Normal);
                FileStream stream = new FileStream(filePath, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(stream);
                // The finally block closes the writer and the stream even if Write throws; that
                // exception still reaches the caller.
                try
                {
                    writer.Write(templateData);
                }
                finally
                {
                    writer.Close();
                    stream.Close();
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Writes the icon bytes to the file at the path. No bytes, or a write that fails, gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool WriteIconFile(byte[] iconData, char* path)
    {
        if (iconData == null || iconData.Length == 0)
            return false;
        try
        {
            // File.WriteAllBytes creates the file or replaces an existing one.
            File.WriteAllBytes(new string(path), iconData);
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.ToString());
            return false;
        }
        return true;
    }

    /// <summary>
    /// Both paths are made absolute, and the base ends in exactly one separator. With folder C:\t
    /// the base is C:\t\, so C:\t\a.bin passes, while C:\t2\a.bin and C:\t\..\a.bin (which resolves
    /// to C:\a.bin) fail. The comparison ignores case. The folder itself fails because it lacks the
    /// trailing separator.
    /// </summary>
    private static bool IsPathInsideFolder(string folder, string filePath)
    {
        string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(filePath);
        return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The string pointer is dereferenced once; *pRetVal is written only on success, so after false
    /// it keeps its previous value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ParseIsoDateToOADate(char** pbstrISO8601Date, double* pRetVal)
    {
        // The date is parsed with the current culture; malformed input gives false.
        DateTime date;
        if (!DateTime.TryParse(new string(*pbstrISO8601Date), out date))
            return false;
        *pRetVal = date.ToOADate();
        return true;
    }

    /// <summary>
    /// Creates a new SignInUtil on each call and returns its quiet anonymous-sign-in check.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsSignedInAsAnonymous()
    {
        return new Connectivity.Library.Common.ContentCenter.Objects.SignInUtil().IsSignedInAsAnonymous_Quiet();
    }

    /// <summary>
    /// Treats a zero result from cvl as equality; str2 is passed first and psz1 second.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool StringEquals(char* psz1, ATL.AtlValueBlock* str2)
    {
        return cvl(str2, psz1) == 0;
    }

    /// <summary>
    /// Zeroes only the first 32-bit field and returns the same pointer.
    /// </summary>
    internal unsafe static di* ClearDi(di* self)
    {
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// The vector layout used here and below is: first-element pointer at offset 4, end pointer at
    /// 8, end of capacity at 12. A first pointer above the end is reported through
    /// _invalid_parameter_noinfo before the iterator is filled.
    /// </summary>
    internal unsafe static NativeStd.IteratorBase* GetBeginIterator(NativeStd.VectorContainer* self, NativeStd.IteratorBase* result)
    {
        ATL.AtlValueBlock* first = *(ATL.AtlValueBlock**)((byte*)self + 4);
        *(void**)result = null;
        if (first > *(ATL.AtlValueBlock**)((byte*)self + 8))
            _invalid_parameter_noinfo();
        *(NativeStd.VectorContainer**)result = self;
        *(ATL.AtlValueBlock**)((byte*)result + 4) = first;
        return result;
    }

    /// <summary>
    /// Like GetBeginIterator, but the position is the end pointer, one past the last element.
    /// </summary>
    internal unsafe static NativeStd.IteratorBase* GetEndIterator(NativeStd.VectorContainer* self, NativeStd.IteratorBase* result)
    {
        ATL.AtlValueBlock* last = *(ATL.AtlValueBlock**)((byte*)self + 8);
        *(void**)result = null;
        if (*(ATL.AtlValueBlock**)((byte*)self + 4) > last)
            _invalid_parameter_noinfo();
        *(NativeStd.VectorContainer**)result = self;
        *(ATL.AtlValueBlock**)((byte*)result + 4) = last;
        return result;
    }

    /// <summary>
    /// Elements are 4 bytes, so the byte gap is shifted right by 2: an end pointer 12 bytes past
    /// first gives 3. A null first pointer means no storage and gives 0 without reading the end
    /// pointer.
    /// </summary>
    internal unsafe static uint GetVectorSize(NativeStd.VectorContainer* self)
    {
        byte* first = *(byte**)((byte*)self + 4);
        if (first == null)
            return 0u;
        return (uint)((*(byte**)((byte*)self + 8) - first) >> 2);
    }

    /// <summary>
    /// Copies the pointer at offset 4 of the container, without dereferencing it, as the iterator
    /// position.
    /// </summary>
    internal unsafe static NativeStd.ListContainer.iterator* GetMapBeginIterator(NativeStd.ListContainer* self, NativeStd.ListContainer.iterator* result)
    {
        *(void**)((byte*)result + 4) = *(void**)((byte*)self + 4);
        *(NativeStd.ListContainer**)result = self;
        return result;
    }

    /// <summary>
    /// Same steps as GetMapBeginIterator, for this container type.
    /// </summary>
    internal unsafe static NativeStd.DequeContainer.iterator* GetSetBeginIterator(NativeStd.DequeContainer* self, NativeStd.DequeContainer.iterator* result)
    {
        *(void**)((byte*)result + 4) = *(void**)((byte*)self + 4);
        *(NativeStd.DequeContainer**)result = self;
        return result;
    }

    /// <summary>
    /// Clears both the container and the position, so the iterator belongs to no container and any
    /// later comparison with it goes to _invalid_parameter_noinfo.
    /// </summary>
    internal unsafe static NativeStd.DequeContainer.iterator* ResetSetIterator(NativeStd.DequeContainer.iterator* self)
    {
        *(void**)self = null;
        *(void**)((byte*)self + 4) = null;
        return self;
    }

    /// <summary>
    /// Both iterators must name the same non-null container, otherwise _invalid_parameter_noinfo is
    /// called; if that call returns, the positions are still compared.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool SetConstIteratorNotEquals(NativeStd.DequeContainer.const_iterator* self, NativeStd.DequeContainer.const_iterator* _Right)
    {
        void* container = *(void**)self;
        if (container == null || container != *(void**)_Right)
            _invalid_parameter_noinfo();
        return *(void**)((byte*)self + 4) != *(void**)((byte*)_Right + 4);
    }

    /// <summary>
    /// Clears both fields, the same way as ResetSetIterator.
    /// </summary>
    internal unsafe static NativeStd.IteratorBase* ResetVectorIterator(NativeStd.IteratorBase* self)
    {
        *(void**)self = null;
        *(void**)((byte*)self + 4) = null;
        return self;
    }

    /// <summary>
    /// Same container check as SetConstIteratorNotEquals; true when the positions differ.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool VectorIteratorNotEquals(NativeStd.IteratorBase* self, NativeStd.IteratorBase* _Right)
    {
        void* container = *(void**)self;
        if (container == null || container != *(void**)_Right)
            _invalid_parameter_noinfo();
        return *(void**)((byte*)self + 4) != *(void**)((byte*)_Right + 4);
    }

    /// <summary>
    /// Clears both fields, the same way as ResetSetIterator.
    /// </summary>
    internal unsafe static NativeStd.ListContainer.iterator* ResetMapIterator(NativeStd.ListContainer.iterator* self)
    {
        *(void**)self = null;
        *(void**)((byte*)self + 4) = null;
        return self;
    }

    /// <summary>
    /// Same container check as SetConstIteratorNotEquals; true when the positions differ.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool MapConstIteratorNotEquals(NativeStd.ListContainer.const_iterator* self, NativeStd.ListContainer.const_iterator* _Right)
    {
        void* container = *(void**)self;
        if (container == null || container != *(void**)_Right)
            _invalid_parameter_noinfo();
        return *(void**)((byte*)self + 4) != *(void**)((byte*)_Right + 4);
    }

    /// <summary>
    /// Runs cts on the stored value as a string block; the node storage itself isn't freed.
    /// </summary>
    internal unsafe static void DestroyStringNode(NativeStd.NodeValueStorage* self)
    {
        cts((ATL.AtlValueBlock*)self);
    }

    internal unsafe static NativeStd.AllocatorRef* ResetAllocatorRef(NativeStd.AllocatorRef* self)
    {
        *(void**)self = null;
        return self;
    }

    /// <summary>
    /// A negative cvl result for _Left against ctr of _Right means less; self isn't read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool StringLessThan(NativeStd.ArgumentHolder* self, ATL.AtlValueBlock* _Left, ATL.AtlValueBlock* _Right)
    {
        return cvl(_Left, ctr((ATL.cl*)_Right)) < 0;
    }

    /// <summary>
    /// Like GetVectorSize, but measures up to the capacity pointer at offset 12; 32 bytes of
    /// storage gives 8.
    /// </summary>
    internal unsafe static uint GetVectorCapacity(NativeStd.VectorContainer* self)
    {
        byte* first = *(byte**)((byte*)self + 4);
        if (first == null)
            return 0u;
        return (uint)((*(byte**)((byte*)self + 12) - first) >> 2);
    }

    /// <summary>
    /// Same check and fill as GetEndIterator, written into a ListVectorIterator.
    /// </summary>
    internal unsafe static NativeStd.ListVectorIterator* GetListEndIterator(NativeStd.VectorContainer* self, NativeStd.ListVectorIterator* result)
    {
        ATL.AtlValueBlock* last = *(ATL.AtlValueBlock**)((byte*)self + 8);
        *(void**)result = null;
        if (*(ATL.AtlValueBlock**)((byte*)self + 4) > last)
            _invalid_parameter_noinfo();
        *(NativeStd.VectorContainer**)result = self;
        *(ATL.AtlValueBlock**)((byte*)result + 4) = last;
        return result;
    }

    /// <summary>
    /// Reads the head node pointer stored at offset 4 of the container.
    /// </summary>
    internal unsafe static NativeStd.NodeContainer._Node** GetMapHeadNode(NativeStd.ListContainer* self)
    {
        return *(NativeStd.NodeContainer._Node***)((byte*)self + 4);
    }

    internal unsafe static NativeStd.NativeAcbSlot* GetAllocatorSelf(NativeStd.NativeAcbSlot* self)
    {
        return self;
    }

    /// <summary>
    /// Address of the byte flag at offset 29 of this node type; GetNodeIsNilFlagAlt uses offset 28
    /// of the same type.
    /// </summary>
    internal unsafe static sbyte* GetNodeIsNilFlag(NativeStd.acj._Node* _Pnode)
    {
        return (sbyte*)((byte*)_Pnode + 29);
    }

    /// <summary>
    /// The value starts at offset 12, after three pointer-sized slots.
    /// </summary>
    internal unsafe static ATL.AtlValueBlock* GetNodeValue(NativeStd.acj._Node* _Pnode)
    {
        return (ATL.AtlValueBlock*)((byte*)_Pnode + 12);
    }

    internal unsafe static NativeStd.acj._Node** GetNodeLeftPtr(NativeStd.acj._Node* _Pnode)
    {
        return (NativeStd.acj._Node**)_Pnode;
    }

    /// <summary>
    /// The right link here is at offset 8, while GetNodeRightPtrAlt uses offset 4 of the same node
    /// type.
    /// </summary>
    internal unsafe static NativeStd.acj._Node** GetNodeRightPtr(NativeStd.acj._Node* _Pnode)
    {
        return (NativeStd.acj._Node**)((byte*)_Pnode + 8);
    }

    internal unsafe static NativeStd.acj._Node** GetListHead(NativeStd.ListContainer2* self)
    {
        return *(NativeStd.acj._Node***)((byte*)self + 4);
    }

    /// <summary>
    /// Address of the slot at offset 8 inside the head node that the container points to at its
    /// offset 4.
    /// </summary>
    internal unsafe static NativeStd.acj._Node** GetListHeadNext(NativeStd.ListContainer2* self)
    {
        return (NativeStd.acj._Node**)(*(byte**)((byte*)self + 4) + 8);
    }

    /// <summary>
    /// Address of the slot at offset 4 inside the same head node.
    /// </summary>
    internal unsafe static NativeStd.acj._Node** GetListHeadPrev(NativeStd.ListContainer2* self)
    {
        return (NativeStd.acj._Node**)(*(byte**)((byte*)self + 4) + 4);
    }

    internal unsafe static ATL.AtlValueBlock* GetValuePointer(NativeStd.aaz* _Val)
    {
        return (ATL.AtlValueBlock*)_Val;
    }

    /// <summary>
    /// The position is stored first, then a null _Plist is reported through
    /// _invalid_parameter_noinfo, and the container field is written last.
    /// </summary>
    internal unsafe static NativeStd.ListContainer2.iterator* InitListIterator(NativeStd.ListContainer2.iterator* self, NativeStd.acj._Node* _Pnode, NativeStd.ListContainer2* _Plist)
    {
        *(void**)self = null;
        *(NativeStd.acj._Node**)((byte*)self + 4) = _Pnode;
        if (_Plist == null)
            _invalid_parameter_noinfo();
        *(NativeStd.ListContainer2**)self = _Plist;
        return self;
    }

    /// <summary>
    /// Casts to the const iterator so cbb moves it in place, then returns self for chaining.
    /// </summary>
    internal unsafe static NativeStd.ListContainer2.iterator* AdvanceListIterator(NativeStd.ListContainer2.iterator* self)
    {
        cbb((NativeStd.ListContainer2.const_iterator*)self);
        return self;
    }

    /// <summary>
    /// Same container check as the other comparisons; true when both positions are the same node.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ListConstIteratorEquals(NativeStd.ListContainer2.const_iterator* self, NativeStd.ListContainer2.const_iterator* _Right)
    {
        void* container = *(void**)self;
        if (container == null || container != *(void**)_Right)
            _invalid_parameter_noinfo();
        return *(void**)((byte*)self + 4) == *(void**)((byte*)_Right + 4);
    }

    internal unsafe static NativeStd.acj._Node* GetListConstIteratorNode(NativeStd.ListContainer2.const_iterator* self)
    {
        return *(NativeStd.acj._Node**)((byte*)self + 4);
    }

    /// <summary>
    /// The value starts at offset 12 of a tree node.
    /// </summary>
    internal unsafe static ATL.AtlValueBlock* GetSetNodeValue(NativeStd.TreeContainer._Node* _Pnode)
    {
        return (ATL.AtlValueBlock*)((byte*)_Pnode + 12);
    }

    /// <summary>
    /// Wraps whatever node bzw returns for the key as an iterator over self, without checking that
    /// node.
    /// </summary>
    internal unsafe static NativeStd.DequeContainer.iterator* FindSetIterator(NativeStd.DequeContainer* self, NativeStd.DequeContainer.iterator* result, ATL.AtlValueBlock* _Keyval)
    {
        NativeStd.TreeContainer._Node* node = bzw(self, _Keyval);
        *(void**)result = null;
        *(NativeStd.TreeContainer._Node**)((byte*)result + 4) = node;
        if (self == null)
            _invalid_parameter_noinfo();
        *(NativeStd.DequeContainer**)result = self;
        return result;
    }

    internal unsafe static NativeStd.NativeAcmSlot* GetAllocatorRefSelf(NativeStd.NativeAcmSlot* self)
    {
        return self;
    }

    /// <summary>
    /// Same order as InitListIterator: position first, then the null check, then the container.
    /// </summary>
    internal unsafe static NativeStd.DequeContainer.iterator* InitSetIterator(NativeStd.DequeContainer.iterator* self, NativeStd.TreeContainer._Node* _Pnode, NativeStd.DequeContainer* _Plist)
    {
        *(void**)self = null;
        *(NativeStd.TreeContainer._Node**)((byte*)self + 4) = _Pnode;
        if (_Plist == null)
            _invalid_parameter_noinfo();
        *(NativeStd.DequeContainer**)self = _Plist;
        return self;
    }

    internal unsafe static NativeStd.DequeContainer.const_iterator* ResetSetConstIterator(NativeStd.DequeContainer.const_iterator* self)
    {
        *(void**)self = null;
        *(void**)((byte*)self + 4) = null;
        return self;
    }

    /// <summary>
    /// Same container check as SetConstIteratorNotEquals; true when the positions match.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool SetConstIteratorEquals(NativeStd.DequeContainer.const_iterator* self, NativeStd.DequeContainer.const_iterator* _Right)
    {
        void* container = *(void**)self;
        if (container == null || container != *(void**)_Right)
            _invalid_parameter_noinfo();
        return *(void**)((byte*)self + 4) == *(void**)((byte*)_Right + 4);
    }

    internal unsafe static NativeStd.TreeContainer._Node* GetSetConstIteratorNode(NativeStd.DequeContainer.const_iterator* self)
    {
        return *(NativeStd.TreeContainer._Node**)((byte*)self + 4);
    }

    /// <summary>
    /// Accepts any pointer from first through end inclusive, so the end position is valid. With 3
    /// elements, offsets 0, 4, 8 and 12 from first pass. A null vector or a pointer outside that
    /// range goes to _invalid_parameter_noinfo.
    /// </summary>
    internal unsafe static NativeStd.IteratorBase* InitVectorIterator(NativeStd.IteratorBase* self, ATL.AtlValueBlock* _Ptr, NativeStd._Container_base* _Pvector)
    {
        *(void**)self = null;
        if (_Pvector == null || *(ATL.AtlValueBlock**)((byte*)_Pvector + 4) > _Ptr || _Ptr > *(ATL.AtlValueBlock**)((byte*)_Pvector + 8))
            _invalid_parameter_noinfo();
        *(NativeStd._Container_base**)self = _Pvector;
        *(ATL.AtlValueBlock**)((byte*)self + 4) = _Ptr;
        return self;
    }

    /// <summary>
    /// Same container check as the other comparisons; true when both element pointers match.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool VectorIteratorEquals(NativeStd.IteratorBase* self, NativeStd.IteratorBase* _Right)
    {
        void* container = *(void**)self;
        if (container == null || container != *(void**)_Right)
            _invalid_parameter_noinfo();
        return *(void**)((byte*)self + 4) == *(void**)((byte*)_Right + 4);
    }

    /// <summary>
    /// Same order as InitListIterator: position first, then the null check, then the container.
    /// </summary>
    internal unsafe static NativeStd.ListContainer.iterator* InitMapIterator(NativeStd.ListContainer.iterator* self, NativeStd.NodeContainer._Node* _Pnode, NativeStd.ListContainer* _Plist)
    {
        *(void**)self = null;
        *(NativeStd.NodeContainer._Node**)((byte*)self + 4) = _Pnode;
        if (_Plist == null)
            _invalid_parameter_noinfo();
        *(NativeStd.ListContainer**)self = _Plist;
        return self;
    }

    /// <summary>
    /// Casts to the const iterator so cbo moves it in place.
    /// </summary>
    internal unsafe static NativeStd.ListContainer.iterator* AdvanceMapIterator(NativeStd.ListContainer.iterator* self)
    {
        cbo((NativeStd.ListContainer.const_iterator*)self);
        return self;
    }

    internal unsafe static NativeStd.ListContainer.const_iterator* ResetMapConstIterator(NativeStd.ListContainer.const_iterator* self)
    {
        *(void**)self = null;
        *(void**)((byte*)self + 4) = null;
        return self;
    }

    /// <summary>
    /// Same container check as the other comparisons; true when the positions match.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool MapConstIteratorEquals(NativeStd.ListContainer.const_iterator* self, NativeStd.ListContainer.const_iterator* _Right)
    {
        void* container = *(void**)self;
        if (container == null || container != *(void**)_Right)
            _invalid_parameter_noinfo();
        return *(void**)((byte*)self + 4) == *(void**)((byte*)_Right + 4);
    }

    internal unsafe static NativeStd.acs* ResetStreamState(NativeStd.acs* self)
    {
        *(void**)self = null;
        return self;
    }

    internal unsafe static NativeStd.act* ResetLocaleState(NativeStd.act* self)
    {
        *(void**)self = null;
        return self;
    }

    /// <summary>
    /// Same comparison as StringLessThan, without the unused holder argument.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool StringLessThanPlain(ATL.AtlValueBlock* str1, ATL.AtlValueBlock* str2)
    {
        return cvl(str1, ctr((ATL.cl*)str2)) < 0;
    }

    internal unsafe static NativeStd.ListVectorIterator* GetListBeginIterator(NativeStd.VectorContainer* self, NativeStd.ListVectorIterator* result)
    {
        ATL.AtlValueBlock* first = *(ATL.AtlValueBlock**)((byte*)self + 4);
        *(void**)result = null;
        if (first > *(ATL.AtlValueBlock**)((byte*)self + 8))
            _invalid_parameter_noinfo();
        *(NativeStd.VectorContainer**)result = self;
        *(ATL.AtlValueBlock**)((byte*)result + 4) = first;
        return result;
    }

    internal unsafe static NativeStd.NodeContainer._Node** GetMapNodeLeft(NativeStd.NodeContainer._Node* _Pnode)
    {
        return (NativeStd.NodeContainer._Node**)_Pnode;
    }

    internal unsafe static NativeStd.NodeContainer._Node** GetMapNodeRight(NativeStd.NodeContainer._Node* _Pnode)
    {
        return (NativeStd.NodeContainer._Node**)((byte*)_Pnode + 4);
    }

    internal unsafe static NativeStd.NodeContainer._Node** GetMapNodeParent(NativeStd.NodeContainer._Node* _Pnode)
    {
        return (NativeStd.NodeContainer._Node**)((byte*)_Pnode + 8);
    }

    /// <summary>
    /// Returns self unchanged and reads neither argument.
    /// </summary>
    internal unsafe static NativeStd.acv* ConstructFromAllocator(NativeStd.acv* self, NativeStd.ArgumentHolder* _Parg, NativeStd.NativeAcbSlot* _Al)
    {
        return self;
    }

    /// <summary>
    /// Returns self unchanged; other isn't read.
    /// </summary>
    internal unsafe static NativeStd.NativeAcbSlot* AssignAllocator(NativeStd.NativeAcbSlot* self, NativeStd.NativeAcbSlot* other)
    {
        return self;
    }

    /// <summary>
    /// count isn't used; a single delete frees the block.
    /// </summary>
    internal unsafe static void DeallocateMapNode(NativeStd.RebindHelperC* self, NativeStd.NodeContainer._Node* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    internal unsafe static void DestroyMapNodePointer(NativeStd.RebindHelperA* self, NativeStd.NodeContainer._Node** _Ptr)
    {
    }

    /// <summary>
    /// Offset 28, one byte before the flag GetNodeIsNilFlag reads.
    /// </summary>
    internal unsafe static sbyte* GetNodeIsNilFlagAlt(NativeStd.acj._Node* _Pnode)
    {
        return (sbyte*)((byte*)_Pnode + 28);
    }

    internal unsafe static NativeStd.acj._Node** GetNodeRightPtrAlt(NativeStd.acj._Node* _Pnode)
    {
        return (NativeStd.acj._Node**)((byte*)_Pnode + 4);
    }

    internal unsafe static NativeStd.aaz* GetNodeValueRef(NativeStd.acj._Node* _Pnode)
    {
        return (NativeStd.aaz*)((byte*)_Pnode + 12);
    }

    /// <summary>
    /// Returns a fixed limit that doesn't depend on the list's contents.
    /// </summary>
    internal unsafe static uint GetListMaxSize(NativeStd.ListContainer2* self)
    {
        return 268435455u;
    }

    /// <summary>
    /// count isn't used; a single delete frees the block.
    /// </summary>
    internal unsafe static void DeallocateListNode(NativeStd.acy* self, NativeStd.acj._Node* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Passes the node to cdt; the node memory is freed separately by DeallocateListNode.
    /// </summary>
    internal unsafe static void DestroyListNode(NativeStd.acy* self, NativeStd.acj._Node* _Ptr)
    {
        cdt(_Ptr);
    }

    internal unsafe static NativeStd.ListContainer2.const_iterator* InitListConstIterator(NativeStd.ListContainer2.const_iterator* self, NativeStd.acj._Node* _Pnode, NativeStd.ListContainer2* _Plist)
    {
        *(void**)self = null;
        *(NativeStd.acj._Node**)((byte*)self + 4) = _Pnode;
        if (_Plist == null)
            _invalid_parameter_noinfo();
        *(NativeStd.ListContainer2**)self = _Plist;
        return self;
    }

    internal unsafe static NativeStd.ListContainer2.const_iterator* AdvanceListConstIterator(NativeStd.ListContainer2.const_iterator* self)
    {
        cbb(self);
        return self;
    }

    /// <summary>
    /// The tree-node flag sits at offset 21, past the links at 0, 4 and 8 and the value starting at
    /// 12.
    /// </summary>
    internal unsafe static sbyte* GetSetNodeIsNilFlag(NativeStd.TreeContainer._Node* _Pnode)
    {
        return (sbyte*)((byte*)_Pnode + 21);
    }

    internal unsafe static NativeStd.TreeContainer._Node** GetSetNodeLeftPtr(NativeStd.TreeContainer._Node* _Pnode)
    {
        return (NativeStd.TreeContainer._Node**)_Pnode;
    }

    internal unsafe static NativeStd.TreeContainer._Node** GetSetNodeRightPtr(NativeStd.TreeContainer._Node* _Pnode)
    {
        return (NativeStd.TreeContainer._Node**)((byte*)_Pnode + 4);
    }

    internal unsafe static NativeStd.TreeContainer._Node** GetSetNodeParentPtr(NativeStd.TreeContainer._Node* _Pnode)
    {
        return (NativeStd.TreeContainer._Node**)((byte*)_Pnode + 8);
    }

    internal unsafe static NativeStd.NodeValueStorage* GetSetNodeValueAddress(NativeStd.TreeContainer._Node* _Pnode)
    {
        return (NativeStd.NodeValueStorage*)((byte*)_Pnode + 12);
    }

    /// <summary>
    /// The element count is stored directly at offset 8 of the container, so no walking is needed.
    /// </summary>
    internal unsafe static uint GetSetSizeValue(NativeStd.DequeContainer* self)
    {
        return *(uint*)((byte*)self + 8);
    }

    /// <summary>
    /// Address of the slot at offset 8 of the head node that the container points to at offset 4.
    /// </summary>
    internal unsafe static NativeStd.TreeContainer._Node** GetSetHeadNext(NativeStd.DequeContainer* self)
    {
        return (NativeStd.TreeContainer._Node**)(*(byte**)((byte*)self + 4) + 8);
    }

    internal unsafe static NativeStd.ada* ConstructSetFromAllocator(NativeStd.ada* self, NativeStd.ArgumentHolder* _Parg, NativeStd.NativeAcmSlot* _Al)
    {
        return self;
    }

    internal unsafe static ATL.AtlValueBlock* GetStringValue(NativeStd.NodeValueStorage* _Val)
    {
        return (ATL.AtlValueBlock*)_Val;
    }

    internal unsafe static NativeStd.NativeAcmSlot* AssignSetAllocator(NativeStd.NativeAcmSlot* self, NativeStd.NativeAcmSlot* other)
    {
        return self;
    }

    /// <summary>
    /// count isn't used; a single delete frees the block.
    /// </summary>
    internal unsafe static void DeallocateSetNode(NativeStd.RebindHelperD* self, NativeStd.TreeContainer._Node* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    internal unsafe static void DestroySetNodePointer(NativeStd.RebindHelperB* self, NativeStd.TreeContainer._Node** _Ptr)
    {
    }

    /// <summary>
    /// Casts to the const iterator so ccm moves it in place.
    /// </summary>
    internal unsafe static NativeStd.DequeContainer.iterator* AdvanceSetIterator(NativeStd.DequeContainer.iterator* self)
    {
        ccm((NativeStd.DequeContainer.const_iterator*)self);
        return self;
    }

    /// <summary>
    /// Casts to the const iterator so ccl moves it in place.
    /// </summary>
    internal unsafe static NativeStd.DequeContainer.iterator* AdvanceSetIteratorAlt(NativeStd.DequeContainer.iterator* self)
    {
        ccl((NativeStd.DequeContainer.const_iterator*)self);
        return self;
    }

    /// <summary>
    /// Same order as InitListIterator: position first, then the null check, then the container.
    /// </summary>
    internal unsafe static NativeStd.DequeContainer.const_iterator* InitSetConstIterator(NativeStd.DequeContainer.const_iterator* self, NativeStd.TreeContainer._Node* _Pnode, NativeStd.DequeContainer* _Plist)
    {
        *(void**)self = null;
        *(NativeStd.TreeContainer._Node**)((byte*)self + 4) = _Pnode;
        if (_Plist == null)
            _invalid_parameter_noinfo();
        *(NativeStd.DequeContainer**)self = _Plist;
        return self;
    }

    internal unsafe static NativeStd.ListContainer.const_iterator* InitMapConstIterator(NativeStd.ListContainer.const_iterator* self, NativeStd.NodeContainer._Node* _Pnode, NativeStd.ListContainer* _Plist)
    {
        *(void**)self = null;
        *(NativeStd.NodeContainer._Node**)((byte*)self + 4) = _Pnode;
        if (_Plist == null)
            _invalid_parameter_noinfo();
        *(NativeStd.ListContainer**)self = _Plist;
        return self;
    }

    internal unsafe static NativeStd.ListContainer.const_iterator* AdvanceMapConstIterator(NativeStd.ListContainer.const_iterator* self)
    {
        cbo(self);
        return self;
    }

    /// <summary>
    /// Same range rule as InitVectorIterator: first through end inclusive, otherwise
    /// _invalid_parameter_noinfo.
    /// </summary>
    internal unsafe static NativeStd.ListVectorIterator* InitListVectorIterator(NativeStd.ListVectorIterator* self, ATL.AtlValueBlock* _Ptr, NativeStd._Container_base* _Pvector)
    {
        *(void**)self = null;
        if (_Pvector == null || *(ATL.AtlValueBlock**)((byte*)_Pvector + 4) > _Ptr || _Ptr > *(ATL.AtlValueBlock**)((byte*)_Pvector + 8))
            _invalid_parameter_noinfo();
        *(NativeStd._Container_base**)self = _Pvector;
        *(ATL.AtlValueBlock**)((byte*)self + 4) = _Ptr;
        return self;
    }

    /// <summary>
    /// Signed element distance of self minus _Right: with self 8 bytes past _Right the result is 2,
    /// and the reverse gives -2. Both iterators must share a non-null container.
    /// </summary>
    internal unsafe static int GetIteratorDistance(NativeStd.ListVectorIterator* self, NativeStd.IteratorBase* _Right)
    {
        void* container = *(void**)self;
        if (container == null || container != *(void**)_Right)
            _invalid_parameter_noinfo();
        return (int)((*(byte**)((byte*)self + 4) - *(byte**)((byte*)_Right + 4)) >> 2);
    }

    internal unsafe static NativeStd.adf* ResetAdfState(NativeStd.adf* self)
    {
        *(void**)self = null;
        return self;
    }

    internal unsafe static void DeallocatePfBlock(NativeStd.NativePfSlot* self, ATL.AtlValueBlock* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Returns a fixed limit that doesn't depend on the slot.
    /// </summary>
    internal unsafe static uint GetPfMaxSize(NativeStd.NativePfSlot* self)
    {
        return 1073741823u;
    }

    /// <summary>
    /// Returns the same fixed limit as GetPfMaxSize.
    /// </summary>
    internal unsafe static uint GetVectorMaxSize(NativeStd.VectorContainer* self)
    {
        return 1073741823u;
    }

    /// <summary>
    /// Calls cts on each 4-byte element from _First up to but not including _Last; equal pointers
    /// do nothing. The loop stops only on exact equality, so _Last must be reachable from _First in
    /// 4-byte steps. The storage itself isn't freed.
    /// </summary>
    internal unsafe static void DestroyVectorRange(NativeStd.VectorContainer* self, ATL.AtlValueBlock* _First, ATL.AtlValueBlock* _Last)
    {
        ATL.AtlValueBlock* current = _First;
        if (current != _Last)
        {
            do
            {
                cts(current);
                current = (ATL.AtlValueBlock*)((byte*)current + 4);
            }
            while (current != _Last);
        }
    }

    /// <summary>
    /// Same offset 21 as the tree-node flag in GetSetNodeIsNilFlag.
    /// </summary>
    internal unsafe static sbyte* GetMapNodeIsNilFlag(NativeStd.NodeContainer._Node* _Pnode)
    {
        return (sbyte*)((byte*)_Pnode + 21);
    }

    /// <summary>
    /// The value starts at offset 12, after the three links.
    /// </summary>
    internal unsafe static NativeStd.aby* GetMapNodeValue(NativeStd.NodeContainer._Node* _Pnode)
    {
        return (NativeStd.aby*)((byte*)_Pnode + 12);
    }

    /// <summary>
    /// Address of the slot at offset 8 of the head node that the container points to at offset 4.
    /// </summary>
    internal unsafe static NativeStd.NodeContainer._Node** GetMapHeadNodeNext(NativeStd.ListContainer* self)
    {
        return (NativeStd.NodeContainer._Node**)(*(byte**)((byte*)self + 4) + 8);
    }
}
