// Stand-in for the native engine's opaque types: the wrapper only passes pointers to them.
#pragma warning disable CS8981

namespace boost.detail.variant
{
    public struct fah { }
    public struct fai { }
    public struct faj { }
    public struct fak { }
    public struct fal { }
    public struct fam { }
}

namespace boost
{
    public struct CStringMessage { }
    public struct CStringMessageAlt { }
    public struct ErrnoHolder { }
    public struct IntHolder { }
    public struct asio
    {
        public struct detail
        {
            public struct hee { }
            public struct hef { }
            public struct noncopyable { }
        }
        public struct execution
        {
            public struct detail
            {
                public struct shared_target_executor { }
            }
        }
        public struct execution_context
        {
            public struct ExecutionContextId { }
        }
    }
    public struct hdi { }
    public struct multi_index
    {
        public struct detail
        {
            public struct scope_guard_impl_base { }
            public struct unbounded_helper { }
        }
    }
    public struct optional_ns
    {
        public struct in_place_init_if_t
        {
            public struct init_tag { }
        }
        public struct in_place_init_t
        {
            public struct init_tag { }
        }
    }
    /// <summary>
    /// Boost's source_location holds file, function, line and column; this stub holds none.
    /// </summary>
    public struct source_location { }
    public struct system
    {
        public struct detail
        {
            public struct generic_value_tag { }
            public struct local_free { }
            public struct system_error_category { }
        }
        public struct error_category { }
        /// <summary>
        /// Boost's error_code holds a value and category; this stub holds neither.
        /// </summary>
        public struct error_code { }
    }
}
