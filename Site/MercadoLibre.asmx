<%@ WebService Language="C#" Class="MercadoLibre" %>
