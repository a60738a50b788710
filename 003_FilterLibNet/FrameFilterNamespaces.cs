// The namespaces 005's MainViewController imports (FilterLibNet.FrameFilter, .ImageOperation, .Variable) and uses
// nothing from. An empty namespace is not written into an assembly, so this file is compiled into the importing
// project (005_ICCapture.csproj: <Compile Include="../003_FilterLibNet/FrameFilterNamespaces.cs" Link="FrameFilterNamespaces.cs" />).
namespace FilterLibNet.FrameFilter.ImageOperation
{
}

namespace FilterLibNet.FrameFilter.Variable
{
}
