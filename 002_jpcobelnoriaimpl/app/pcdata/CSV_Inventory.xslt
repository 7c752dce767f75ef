<?xml version="1.0" encoding="utf-8"?>
<!-- One PC of the inventory: serial, done, then each setting as Name[Param]=value. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:template match="/">
    <xsl:value-of select="concat(/PC/SerialNumber, ',', /PC/Done, ',')"/>
    <xsl:for-each select="/PC/Data/Param">
      <xsl:value-of select="concat(../Name, '[', @name, ']=', ., ',')"/>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
