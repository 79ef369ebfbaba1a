<%@ Application Inherits="MelmeTro.Global, melmetro" Language="C#" %>
