<%@ Control Language="C#" Inherits="Welririx.Cashiering.BlankPageControl" %>
