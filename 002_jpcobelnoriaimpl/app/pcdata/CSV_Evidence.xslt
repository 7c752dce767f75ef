<?xml version="1.0" encoding="utf-8"?>
<!-- One PC of the evidence: serial, whether the client applied the settings, then the value of each
     setting of pcdata/items, in its order (empty when the PC has none). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:template match="/">
    <xsl:value-of select="/PC/SerialNumber"/>
    <xsl:choose>
      <xsl:when test="/PC/Done = 'true'">,済,</xsl:when>
      <xsl:otherwise>,未,</xsl:otherwise>
    </xsl:choose>
    <xsl:call-template name="cell"><xsl:with-param name="name">ComputerName</xsl:with-param></xsl:call-template>
    <xsl:call-template name="cell"><xsl:with-param name="name">TimeZone</xsl:with-param></xsl:call-template>
  </xsl:template>

  <!-- The setting's parameters, separated by spaces. -->
  <xsl:template name="cell">
    <xsl:param name="name"/>
    <xsl:for-each select="/PC/Data[Name = $name]/Param">
      <xsl:if test="position() &gt; 1"><xsl:text> </xsl:text></xsl:if>
      <xsl:value-of select="normalize-space(.)"/>
    </xsl:for-each>
    <xsl:text>,</xsl:text>
  </xsl:template>
</xsl:stylesheet>
