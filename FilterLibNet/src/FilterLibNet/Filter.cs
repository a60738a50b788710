/*
 * Wraps a native filter_base pointer, reading and writing its enabled flag and reading its input
 * and output image types through Module1. Parameters live in a managed list that the name indexer
 * searches. A filter is built either from a raw pointer or from a FilterImpl, whose native pointer
 * is cast to filter_base while the FilterImpl itself is kept in _impl. Disposal only drops the
 * pointer and sets the disposed flag; it makes no Module1 call.
 */
using System;
using System.Collections.Generic;

namespace FilterLibNet
{
    /// <summary>
    /// 滤波器基类
    /// </summary>
    public partial class Filter : IDisposable
    {
        private FilterImpl _impl;
        private unsafe brarerix.filter.filter_base *_filter;
        private Boolean _isDisposed;
        /// <summary>
        /// Starts empty in both constructors. Parameters returns this same list, so callers'
        /// additions and removals change what the indexer finds.
        /// </summary>
        private List<FilterParameter> _parameters;

        internal unsafe Filter(brarerix.filter.filter_base *filter)
        {
            _isDisposed = false;
            _parameters = new List<FilterParameter>();
            this.initialize(filter);
        }

        internal unsafe Filter(FilterImpl filter)
        {
            _isDisposed = false;
            _parameters = new List<FilterParameter>();
            _impl = filter;
            this.initialize((brarerix.filter.filter_base *)filter.get_internal());
        }
        
        private unsafe void ReleaseFilter()
        {
            _filter = null;
            _isDisposed = true;
        }

        private void MarkDisposed()
        {
            _isDisposed = true;
        }

        /// <summary>
        /// 滤波器是否激活
        /// </summary>
        public unsafe Boolean Enabled
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return Module1.GetFilterEnabled(_filter);
            }

            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                Module1.SetFilterEnabled(_filter, value);
            }
        }

        /// <summary>
        /// 滤波器参数
        /// </summary>
        public List<FilterParameter> Parameters
        {
            get
            {
                return _parameters;
            }
        }

        /// <summary>
        /// 根据名称查找参数
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public FilterParameter this[String name]
        {
            get
            {
                // Linear search with ordinal, case-sensitive string equality. The first parameter
                // whose Name matches wins, so later duplicates are never returned here, and a
                // missing name yields null rather than an exception.
                foreach (FilterParameter item in _parameters)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 输入图像格式
        /// </summary>
        public unsafe ImageType  InputType
        {
            get
            {
                // The native type code is cast straight to ImageType with no range check, so an
                // unknown code becomes an undefined enum value.
                return (ImageType)Module1.GetFilterInputType(_filter);
            }
        }

        /// <summary>
        /// 输出图像格式
        /// </summary>
        public unsafe ImageType OutputType
        {
            get
            {
                return (ImageType)Module1.GetFilterOutputType(_filter);
            }
        }

        /// <summary>
        /// 是否已释放
        /// </summary>
        public Boolean IsDisposed
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return _isDisposed;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] Boolean disposing)
        {
            // Both branches mark the object disposed, but only the explicit path also nulls
            // _filter, after which Enabled, InputType and OutputType pass null to Module1.
            if (disposing)
            {
                _filter = null;
                _isDisposed = true;
            }
            else
            {
                _isDisposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
