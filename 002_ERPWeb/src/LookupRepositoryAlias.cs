// Two lookup repositories carry the name LookupRepository: BLL.Common's (the drop-down lists) and BLL.WorkFlow's
// (vacation and time permission types, always named in full as BLL.WorkFlow.LookupRepository). Files that import
// both namespaces mean the common one by the short name.
global using LookupRepository = BLL.Common.LookupRepository;
