<?xml version="1.0" encoding="utf-8"?>
<!-- One PC of the evidence: serial, whether the client applied the settings, then their values. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:template match="/">
    <xsl:value-of select="/PC/SerialNumber"/>
    <xsl:choose>
      <xsl:when test="/PC/Done = 'true'">,済,</xsl:when>
      <xsl:otherwise>,未,</xsl:otherwise>
    </xsl:choose>
    <xsl:for-each select="/PC/Data">
      <xsl:value-of select="concat(normalize-space(.), ',')"/>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
