<%@ WebService Language="C#" Class="DirectoryServer.NetsWebService, DirectoryServer" %>
