<%@ Application Inherits="RMSSDKSamples.Global" %>
