<%@ WebService Language="C#" Class="RMSSDKSamples.DocStore" %>
