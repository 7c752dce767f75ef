<?xml version="1.0" encoding="utf-8"?>
<!-- The inventory's master line: the master's values of its ruled items. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="path.xslt"/>
  <xsl:output method="text"/>
  <xsl:param name="outputdate"/>

  <xsl:template match="/">
    <xsl:value-of select="concat('マスター設定 ', /Root/MasterInfo/Name, ',', /Root/MasterInfo/Modified, ',')"/>
    <xsl:for-each select="/Root/*[name() != 'MasterInfo']/descendant-or-self::*[@rule or @unique = 'true'][not(ancestor::*[@rule])]">
      <xsl:text>,</xsl:text>
      <xsl:call-template name="value"/>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
