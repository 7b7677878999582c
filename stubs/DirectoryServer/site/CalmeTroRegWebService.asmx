<%@ WebService Language="C#" Class="DirectoryServer.CalmeTroRegWebService, DirectoryServer" %>
